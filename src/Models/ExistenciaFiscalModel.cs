/*
 * Same shape as ExistenciaDisponibleModel, but wrapping an ExistenciaFiscal entity.
 */
namespace Nyx.Models
{
	public class ExistenciaFiscalModel
	{
		public Entities.ExistenciaFiscal Existencia { get; set; }
		public uint Pagina { get; set; }
		public uint Registros { get; set; }
	}
}
