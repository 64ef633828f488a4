/*
 * Carries what is needed to apply a refund: which Devolucion, the payment method, the amount and a
 * cheque number.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    public class AplicarDevolucionModel
    {
        public uint IdDevolucion { get; set; }
        public uint IdMetodo { get; set; }
        public decimal Importe { get; set; }
        public string Cheque { get; set; }
    }
}
