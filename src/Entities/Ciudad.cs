/*
 * Holds a city that belongs to a state through IdEstado, plus a list of cities that can be built
 * empty, with a capacity, or copied.
 */
using System.Collections.Generic;

namespace Nyx.Entities
{
    public class Ciudad
    {
        public uint Id { get; set; }
        public uint IdEstado { get; set; }
        public string Nombre { get; set; }
        public Status Status { get; set; }
    }

    public class Ciudades : List<Ciudad>
    {
        public Ciudades() { }

        public Ciudades(int capacity) : base(capacity) { }

        public Ciudades(IEnumerable<Ciudad> list) : base(list) { }
    }
}
