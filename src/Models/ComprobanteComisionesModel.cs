namespace Nyx.Models
{
    /// <summary>The commission payments of a branch to invoice in a till session.</summary>
    public class ComprobanteComisionesModel
    {
        public uint IdMovimiento { get; set; }
        public uint IdSucursal { get; set; }
        public Entities.Pagos Comisiones { get; set; }
    }
}
