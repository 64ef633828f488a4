/*
 * Holds a region's name with its active state, and a list of regions.
 */
using System.Collections.Generic;

namespace Nyx.Entities
{
    public class Region
    {
        public uint Id { get; set; }
        public string Nombre { get; set; }
        public Status Status { get; set; }
    }

    public class Regiones : List<Region>
    {
        public Regiones() { }

        public Regiones(int capacity) : base(capacity) { }

        public Regiones(IEnumerable<Region> list) : base(list) { }
    }
}
