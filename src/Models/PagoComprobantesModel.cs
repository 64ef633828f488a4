/*
 * Pairs a single Pago entity with a Comprobantes entity.
 */
namespace Nyx.Models
{
    public class PagoComprobantesModel
    {
        public Entities.Pago Pago { get; set; }
        public Entities.Comprobantes Comprobantes { get; set; }
    }
}
