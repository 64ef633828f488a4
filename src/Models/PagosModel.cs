/*
 * Status filter plus uint page and record counts, the same shape as MetodosPagoModel.
 */
namespace Nyx.Models
{
	public class PagosModel
	{
		public Entities.Status Status { get; set; }
		public uint Pagina { get; set; }
		public uint Registros { get; set; }
	}
}
