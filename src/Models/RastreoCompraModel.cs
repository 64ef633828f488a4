/*
 * Bundles a Compra with Articulos, PagosProveedor and ComprobantesProveedor entities; every
 * reference starts null.
 */
namespace Nyx.Models
{
    public class RastreoCompraModel
    {
        public Entities.Compra Compra { get; set; }
        public Entities.Articulos Articulos { get; set; }
        public Entities.PagosProveedor Pagos { get; set; }
        public Entities.ComprobantesProveedor Comprobantes { get; set; }
    }
}
