/*
 * Holds an identification type's name with its active state, and a list of types.
 */
using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>A kind of identification document.</summary>
    public class Tipodeidentificacion
    {
        public uint Id { get; set; }
        public string Nombre { get; set; }
        /// <summary>
        /// The state is kept on each type rather than on the documents that use it.
        /// </summary>
        public Status Status { get; set; }
    }

    public class Tipodeidentificaciones : List<Tipodeidentificacion>
    {
        public Tipodeidentificaciones() { }

        public Tipodeidentificaciones(int capacity) : base(capacity) { }

        public Tipodeidentificaciones(IEnumerable<Tipodeidentificacion> list) : base(list) { }
    }
}
