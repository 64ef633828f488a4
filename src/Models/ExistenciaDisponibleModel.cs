/*
 * Wraps an ExistenciaDisponible entity with unsigned page and record values.
 */
namespace Nyx.Models
{
	public class ExistenciaDisponibleModel
	{
		public Entities.ExistenciaDisponible Existencia { get; set; }
		public uint Pagina { get; set; }
		public uint Registros { get; set; }
	}
}
