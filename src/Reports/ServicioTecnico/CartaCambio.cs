namespace Nyx.Reports.ServicioTecnico
{
    /// <summary>The exchange letter (data source: CartaCambioModel).</summary>
    public class CartaCambio : ReporteBase
    {
        public CartaCambio() : base("SucursalActiva Usuario") { }
    }
}
