/*
 * Holds a neighbourhood of a city, linked through IdCiudad, with its active state and its list
 * type.
 */
using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>A neighbourhood (colonia) of a city.</summary>
    public class Localidad
    {
        public uint Id { get; set; }
        /// <summary>
        /// The only link upward; the city itself is not held here.
        /// </summary>
        public uint IdCiudad { get; set; }
        public string Nombre { get; set; }
        public Status Status { get; set; }
    }

    public class Localidades : List<Localidad>
    {
        public Localidades() { }

        public Localidades(int capacity) : base(capacity) { }

        public Localidades(IEnumerable<Localidad> list) : base(list) { }
    }
}
