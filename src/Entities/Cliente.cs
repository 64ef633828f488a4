using System.Collections.Generic;

namespace Nyx.Entities
{
    public class Cliente
    {
        public uint Id { get; set; }
        public TipoCliente Tipo { get; set; }
        public string Nombre { get; set; }
        /// <summary>The name documents address the customer by (not a column).</summary>
        public string RazonSocial { get { return Nombre; } }
        public string Rfc { get; set; }
        public string Telefono { get; set; }
        public string Email { get; set; }
        public Status Status { get; set; }
        /// <summary>Not stored: filled by the callers that need the addresses.</summary>
        public Lugares Direcciones { get; set; }
    }

    public class Clientes : List<Cliente>
    {
        public Clientes() { }

        public Clientes(int capacity) : base(capacity) { }

        public Clientes(IEnumerable<Cliente> list) : base(list) { }
    }
}
