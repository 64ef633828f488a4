/*
 * Holds a brand's name with its active state, and a list of brands.
 */
using System.Collections.Generic;

namespace Nyx.Entities
{
    public class Marca
    {
        public uint Id { get; set; }
        public string Nombre { get; set; }
        public Status Status { get; set; }
    }

    public class Marcas : List<Marca>
    {
        public Marcas() { }

        public Marcas(int capacity) : base(capacity) { }

        public Marcas(IEnumerable<Marca> list) : base(list) { }
    }
}
