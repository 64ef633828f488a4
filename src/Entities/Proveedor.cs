/*
 * Holds a supplier's tax id, phone and email with its active state, and a list of suppliers.
 */
using System.Collections.Generic;

namespace Nyx.Entities
{
    public class Proveedor
    {
        public uint Id { get; set; }
        public string Nombre { get; set; }
        /// <summary>
        /// Text with no format check here.
        /// </summary>
        public string Rfc { get; set; }
        public string Telefono { get; set; }
        public string Email { get; set; }
        public Status Status { get; set; }
    }

    public class Proveedores : List<Proveedor>
    {
        public Proveedores() { }

        public Proveedores(int capacity) : base(capacity) { }

        public Proveedores(IEnumerable<Proveedor> list) : base(list) { }
    }
}
