using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>A company name (legal name and tax id) that invoices are made out to; customers are linked to theirs.</summary>
    public class RazonSocial
    {
        public uint Id { get; set; }
        public string Nombre { get; set; }
        public string Rfc { get; set; }
        public Status Status { get; set; }
        /// <summary>Not stored: filled by the callers that need the addresses.</summary>
        public Lugares Direcciones { get; set; }
    }

    public class RazonesSociales : List<RazonSocial>
    {
        public RazonesSociales() { }

        public RazonesSociales(int capacity) : base(capacity) { }

        public RazonesSociales(IEnumerable<RazonSocial> list) : base(list) { }
    }
}
