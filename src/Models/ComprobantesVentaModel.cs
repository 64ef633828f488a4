namespace Nyx.Models
{
    /// <summary>A sale with its vouchers.</summary>
    public class ComprobantesVentaModel
    {
        public Entities.Comprobantes Comprobantes { get; set; }
        public Entities.Venta Venta { get; set; }
    }
}
