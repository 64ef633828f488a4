using Telerik.Reporting;

namespace Nyx.Reports.Distribucion
{
    /// <summary>The goods delivery of a transport order (data source: EntregasOrigen) with its articles (EntregaArticulos).</summary>
    public class EntregaMercancia : ReporteBase
    {
        public readonly SubReport srptDetalleMercancia = Sub("Mercancía");

        public EntregaMercancia() : base(Genericos + "IdOrden") { }
    }
}
