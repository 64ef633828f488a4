using Telerik.Reporting;

namespace Nyx.Reports.Almacen
{
    /// <summary>Warehouse movements (data source: MovimientosFisicosInfo) with their lines (ExistenciasFisicas).</summary>
    public class RptMovtoAlmacen : ReporteBase
    {
        public readonly SubReport subRptDetalle = Sub("Movimientos");

        public RptMovtoAlmacen() : base(Genericos + "Entradas Historial") { }
    }
}
