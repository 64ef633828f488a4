/*
 * Bundles Venta, Pagos and Comprobantes entities, each null until assigned.
 */
namespace Nyx.Models
{
    public class PagosComprobantesModel
    {
        public Entities.Venta Venta { get; set; }
        public Entities.Pagos Pagos { get; set; }
        public Entities.Comprobantes Comprobantes { get; set; }
    }
}
