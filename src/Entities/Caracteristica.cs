/*
 * Holds a named characteristic with its state and, inside an article, the value it takes, plus a
 * list type that can be built empty, with a capacity, or from a sequence.
 */
using System.Collections.Generic;

namespace Nyx.Entities
{
    public class Caracteristica
    {
        public uint Id { get; set; }
        public string Nombre { get; set; }
        /// <summary>The value an article gives this characteristic; empty outside an article.</summary>
        public string Valor { get; set; }
        public Status Status { get; set; }
    }

    public class Caracteristicas : List<Caracteristica>
    {
        public Caracteristicas() { }

        public Caracteristicas(int capacity) : base(capacity) { }

        public Caracteristicas(IEnumerable<Caracteristica> list) : base(list) { }
    }
}
