using Telerik.Reporting;

namespace Nyx.Reports.Distribucion
{
    /// <summary>The transport order (data source: Nyx.Entities.OrdenTransporte) with its deliveries.</summary>
    public class OrdenTransporte : ReporteBase
    {
        public readonly SubReport rptDetalle = Sub("Entregas");

        public OrdenTransporte() : base(Genericos) { }
    }
}
