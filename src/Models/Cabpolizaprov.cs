/*
 * Like Cabpoliza, holds a signed branch id, a date and a name, plus the string values cuenta and
 * refere.
 */
using System;
namespace Nyx.Models
{
	public class Cabpolizaprov
	{
		public int idsucursal { get; set; }
		public DateTime fecha { get; set; }
		public string cuenta { get; set; }
		public string refere { get; set; }
		public string Nombre { get; set; }
	}
}
