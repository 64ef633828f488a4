/*
 * Wraps an ExistenciaFisica entity with paging values and, unlike the other existencia models, a
 * date range.
 */
using System;
namespace Nyx.Models
{
	public class ExistenciaFisicaModel
	{
		public Entities.ExistenciaFisica Existencia { get; set; }
		public DateTime FechaInicial { get; set; }
		public DateTime FechaFinal { get; set; }
		public uint Pagina { get; set; }
		public uint Registros { get; set; }
	}
}
