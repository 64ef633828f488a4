/*
 * Holds an extension of a line, referenced through IdLinea, with its characteristics attached when
 * loaded, plus a list type.
 */
using System.Collections.Generic;

namespace Nyx.Entities
{
    public class Extension
    {
        public uint Id { get; set; }
        /// <summary>
        /// Only the line's id is stored; this type has no reference to the line itself.
        /// </summary>
        public uint IdLinea { get; set; }
        public string Nombre { get; set; }
        public Status Status { get; set; }
        /// <summary>The characteristics the articles of this extension describe (not a column).</summary>
        public Caracteristicas Caracteristicas { get; set; }
    }

    public class Extensiones : List<Extension>
    {
        public Extensiones() { }

        public Extensiones(int capacity) : base(capacity) { }

        public Extensiones(IEnumerable<Extension> list) : base(list) { }
    }
}
