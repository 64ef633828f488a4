using Telerik.Reporting;

namespace Nyx.Reports.CreditoReal
{
    /// <summary>A cession received (data source: Nyx.Entities.Cesion) with its documents.</summary>
    public class CRRecepcion : ReporteBase
    {
        public readonly SubReport subDetalles = Sub("Documentos");

        public CRRecepcion() : base(Genericos + AppInfo + "Elaboro NumDoctos") { }
    }
}
