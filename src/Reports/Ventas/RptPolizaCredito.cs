namespace Nyx.Reports.Ventas
{
    /// <summary>The insurance policy of a credit sale (data source: PolizaSeguro).</summary>
    public class RptPolizaCredito : ReporteBase { }
}
