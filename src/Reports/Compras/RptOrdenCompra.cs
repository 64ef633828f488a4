namespace Nyx.Reports.Compras
{
    /// <summary>The purchase order (data source: OrdenCompraInfo).</summary>
    public class RptOrdenCompra : ReporteBase
    {
        public RptOrdenCompra() : base("Empresa Direccion Telefonos") { }
    }
}
