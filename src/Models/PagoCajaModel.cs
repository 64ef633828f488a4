/*
 * Holds movement, payment, method and saldo a favor ids, a decimal Importe and a Cheque entity
 * that stays null when unset.
 */
namespace Nyx.Models
{
    public class PagoCajaModel
    {
        public uint IdMovimiento { get; set; }
        public uint IdPago { get; set; }
        public uint IdMetodoPago { get; set; }
        public uint IdSaldoFavor { get; set; }
        public decimal Importe { get; set; }
        public Entities.Cheque Cheque { get; set; }
    }
}
