/*
 * Holds a delivery zone's name with its active state, and a list of zones.
 */
using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>A delivery zone.</summary>
    public class Zona
    {
        public uint Id { get; set; }
        public string Nombre { get; set; }
        /// <summary>
        /// The state is the only field beyond the name and id.
        /// </summary>
        public Status Status { get; set; }
    }

    public class Zonas : List<Zona>
    {
        public Zonas() { }

        public Zonas(int capacity) : base(capacity) { }

        public Zonas(IEnumerable<Zona> list) : base(list) { }
    }
}
