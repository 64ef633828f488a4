using Telerik.Reporting;

namespace Nyx.Reports.CreditoReal
{
    /// <summary>The lender credits rejected, with the date and reason.</summary>
    public class CRRechazo : ReporteBase
    {
        public readonly SubReport subCreditos = Sub("Créditos");

        public CRRechazo() : base(Genericos + AppInfo + "Elaboro Fecha Motivo") { }
    }
}
