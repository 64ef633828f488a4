using Telerik.Reporting;

namespace Nyx.Reports.Cobranza
{
    /// <summary>A collection counter-receipt (data source: Nyx.Entities.Contrarecibo) with its payments.</summary>
    public class ContrareciboPagos : ReporteBase
    {
        public readonly SubReport srptPagos = Sub("Pagos", new SubContrareciboPagos());

        public ContrareciboPagos() : base(Genericos + AppInfo + "Elaboro") { }
    }
}
