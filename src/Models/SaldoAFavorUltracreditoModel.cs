/*
 * Filters saldo a favor entries by origin type and id, RazonSocial text, a date range and a
 * status, with unsigned paging values; unset dates stay DateTime.MinValue.
 */
using System;
namespace Nyx.Models
{
	public class SaldoAFavorUltracreditoModel
	{
		public Entities.CreditoRealOrigenSaldoAFavor Origen { get; set; }
		public uint IdOrigen { get; set; }
		public string RazonSocial { get; set; }
		public DateTime FechaInicial { get; set; }
		public DateTime FechaFinal { get; set; }
		public Entities.StatusCreditoRealSaldoAFavor Status { get; set; }
		public uint Pagina { get; set; }
		public uint Registros { get; set; }
	}
}
