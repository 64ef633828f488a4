using Nyx.Entities;

namespace Nyx.Models
{
    /// <summary>The sale of a lender-credit request with its payments and vouchers.</summary>
    public class InfoPagosCreditoModel
    {
        public Venta Venta { get; set; }
        public VentaC Ventac { get; set; }
        public Pagos Pagos { get; set; }
        public Comprobantes Comprobantes { get; set; }
    }
}
