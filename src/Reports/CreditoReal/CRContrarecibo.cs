using Telerik.Reporting;

namespace Nyx.Reports.CreditoReal
{
    /// <summary>A lender counter-receipt (data source: Nyx.Entities.CreditoRealContrarecibo) with its credits.</summary>
    public class CRContrarecibo : ReporteBase
    {
        public readonly SubReport subCreditos = Sub("Créditos");

        public CRContrarecibo() : base(Genericos + AppInfo + "Elaboro") { }
    }
}
