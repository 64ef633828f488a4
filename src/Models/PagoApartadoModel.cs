/*
 * Links a movement id and a saldo a favor id to one Pago entity.
 */
namespace Nyx.Models
{
    public class PagoApartadoModel
    {
        public uint IdMovimiento { get; set; }
        public uint IdSaldoFavor { get; set; }
        public Entities.Pago Pago { get; set; }
    }
}
