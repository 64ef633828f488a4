using Telerik.Reporting;

namespace Nyx.Reports.CreditoReal
{
    /// <summary>An archive envelope (data source: Nyx.Entities.CreditoRealSobre) with its documents.</summary>
    public class CRArchivo : ReporteBase
    {
        public readonly SubReport subDetalles = Sub("Documentos");

        public CRArchivo() : base(Genericos + AppInfo + "Elaboro NumDoctos") { }
    }
}
