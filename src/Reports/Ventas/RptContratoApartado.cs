using Telerik.Reporting;

namespace Nyx.Reports.Ventas
{
    /// <summary>The layaway contract (data source: Nyx.Entities.Venta) with its lines.</summary>
    public class RptContratoApartado : ReporteBase
    {
        public readonly SubReport rptDetalle = Sub("Artículos", new RptContratoApartadoDetalle());

        public RptContratoApartado() : base("Cliente") { }
    }
}
