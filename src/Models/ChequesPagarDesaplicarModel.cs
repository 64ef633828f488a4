/*
 * Groups a ChequesPagarDesaplicar entity with Venta, Pagos and Comprobantes entities in one
 * object; each reference starts null.
 */
namespace Nyx.Models
{
    public class ChequesPagarDesaplicarModel
    {
        public Entities.ChequesPagarDesaplicar chequesdesaplicar { get; set; }
        public Entities.Venta Venta { get; set; }
        public Entities.Pagos Pagos { get; set; }
        public Entities.Comprobantes Comprobantes { get; set; }
    }
}
