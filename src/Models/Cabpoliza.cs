/*
 * Holds a branch id as a signed int, a starting date and a name.
 */
using System;
namespace Nyx.Models
{
	public class Cabpoliza
	{
		public int idsucursal { get; set; }
		public DateTime fechainicial { get; set; }
		public string Nombre { get; set; }
	}
}
