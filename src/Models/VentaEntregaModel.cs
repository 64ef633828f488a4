/*
 * Bundles a Venta with an Entrega value in one model.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    public class VentaEntregaModel
    {
        public Venta Venta { get; set; }
        public Entrega Entrega { get; set; }
    }
}
