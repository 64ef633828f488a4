/*
 * Holds a workshop's name with its active state, and a list of workshops.
 */
using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>A workshop that repairs the articles of service orders.</summary>
    public class Taller
    {
        public uint Id { get; set; }
        public string Nombre { get; set; }
        /// <summary>
        /// Only the state controls whether a workshop is in use; its service orders point to it
        /// through IdTaller.
        /// </summary>
        public Status Status { get; set; }
    }

    public class Talleres : List<Taller>
    {
        public Talleres() { }

        public Talleres(int capacity) : base(capacity) { }

        public Talleres(IEnumerable<Taller> list) : base(list) { }
    }
}
