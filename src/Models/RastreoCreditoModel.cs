using Nyx.Entities;

namespace Nyx.Models
{
    /// <summary>A lender credit with the payments of its sale and its instalments.</summary>
    public class RastreoCreditoModel
    {
        public CreditoRealVenta Credito { get; set; }
        public Pagos Pagos { get; set; }
        public PagosCreditos Parcialidades { get; set; }
    }
}
