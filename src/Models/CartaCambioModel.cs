using Nyx.Entities;

namespace Nyx.Models
{
    /// <summary>The exchange letter print: the service order, the supplier's letter and supplier, the article's cost in the sale.</summary>
    public class CartaCambioModel
    {
        public decimal Costo { get; set; }
        public CartaCambio Carta { get; set; }
        public Proveedor Proveedor { get; set; }
        public OrdenServicio Servicio { get; set; }
    }
}
