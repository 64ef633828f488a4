using Nyx.Entities;

namespace Nyx.Reports.Ventas
{
    /// <summary>The credit contract of a sale (data source: InfoContratoCredito).</summary>
    public class RptContratoCredito : ReporteBase { }

    /// <summary>The sale, its policy, period and term, branch, payments and its largest invoice.</summary>
    public class InfoContratoCredito
    {
        public Venta Venta { get; set; }
        public PoliticaCredito Politica { get; set; }
        public Periodo Periodo { get; set; }
        public Plazo Plazo { get; set; }
        public Sucursal Sucursal { get; set; }
        public Pagos Pagos { get; set; }
        public Comprobante Factura { get; set; }
    }
}
