/*
 * Holds movement, client, credit and bank ids, three method ids, three decimal amounts (Importe,
 * ImporteCargo, ImporteComision) and a Pago entity; no amount is computed here.
 */
namespace Nyx.Models
{	public class PagoUltracreditoModel
	{
		public uint IdMovimiento { get; set; }
		public uint IdMetodoPago { get; set; }
		public uint IdMetodoPagoComision { get; set; }
		public uint IdMetodoPagoCargo { get; set; }
		public uint IdCliente { get; set; }
		public uint IdCredito { get; set; }
		public decimal Importe { get; set; }
		public decimal ImporteCargo { get; set; }
		public decimal ImporteComision { get; set; }
		public Nyx.Entities.Pago Pago { get; set; }
        public uint IdBanco { get; set; }
    }
}
