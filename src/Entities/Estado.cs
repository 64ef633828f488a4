/*
 * Holds a state that belongs to a country through IdPais, plus a list of states that can be built
 * empty, with a capacity, or copied.
 */
using System.Collections.Generic;

namespace Nyx.Entities
{
    public class Estado
    {
        public uint Id { get; set; }
        public uint IdPais { get; set; }
        public string Nombre { get; set; }
        public Status Status { get; set; }
    }

    public class Estados : List<Estado>
    {
        public Estados() { }

        public Estados(int capacity) : base(capacity) { }

        public Estados(IEnumerable<Estado> list) : base(list) { }
    }
}
