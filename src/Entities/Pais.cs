/*
 * Holds a country's name with its active state, and a list of countries.
 */
using System.Collections.Generic;

namespace Nyx.Entities
{
    public class Pais
    {
        public uint Id { get; set; }
        public string Nombre { get; set; }
        public Status Status { get; set; }
    }

    public class Paises : List<Pais>
    {
        public Paises() { }

        public Paises(int capacity) : base(capacity) { }

        public Paises(IEnumerable<Pais> list) : base(list) { }
    }
}
