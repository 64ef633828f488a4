/*
 * Holds a flat classification row that carries both the id and the name of the brand, line and
 * extension. A list of these can fill the classification pickers without further lookups.
 */
using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>One brand, line and extension combination that active articles have.</summary>
    public class TablaClasificacion
    {
        /// <summary>
        /// Names are copied beside the ids, so a rename elsewhere is not seen in rows already
        /// loaded.
        /// </summary>
        public uint IdMarca { get; set; }
        public string Marca { get; set; }
        public uint IdLinea { get; set; }
        public string Linea { get; set; }
        public uint IdExtension { get; set; }
        public string Extension { get; set; }
    }

    public class TablaClasificaciones : List<TablaClasificacion>
    {
        public TablaClasificaciones() { }

        public TablaClasificaciones(int capacity) : base(capacity) { }

        public TablaClasificaciones(IEnumerable<TablaClasificacion> list) : base(list) { }
    }
}
