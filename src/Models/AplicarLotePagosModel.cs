/*
 * Groups several Compras ids with one method id, one decimal Importe and a ChequeProveedor entity,
 * which stays null when unset.
 */
namespace Nyx.Models
{
    public class AplicarLotePagosModel
    {
        public uint[] Compras { get; set; }
        public uint IdMetodo { get; set; }
        public decimal Importe { get; set; }
        public Entities.ChequeProveedor Cheque { get; set; }
    }
}
