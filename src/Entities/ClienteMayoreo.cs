using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>
    /// A wholesale customer: a customer row plus its row in table ClienteMayoreo (same Id). A prospect is a
    /// wholesale customer not yet confirmed (Prospecto true).
    /// </summary>
    public class ClienteMayoreo : ClienteAddColumns
    {
        public string Contacto { get; set; }
        public bool Prospecto { get; set; }
    }

    public class ClientesMayoreo : List<ClienteMayoreo>
    {
        public ClientesMayoreo() { }

        public ClientesMayoreo(int capacity) : base(capacity) { }

        public ClientesMayoreo(IEnumerable<ClienteMayoreo> list) : base(list) { }
    }
}
