/*
 * Holds payment, method and nota ids, a decimal Importe and a ChequeProveedor entity, null if
 * unset.
 */
namespace Nyx.Models
{
    public class PagoCompraModel
    {
        public uint IdPago { get; set; }
        public uint IdMetodoPago { get; set; }
        public uint IdNota { get; set; }
        public decimal Importe { get; set; }
        public Nyx.Entities.ChequeProveedor Cheque { get; set; }
    }
}
