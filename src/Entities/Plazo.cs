using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>A credit term: how many payments a credit is paid in.</summary>
    public class Plazo
    {
        public uint Id { get; set; }
        public string Nombre { get; set; }
        public uint Pagos { get; set; }
        public Status Status { get; set; }
    }

    public class Plazos : List<Plazo>
    {
        public Plazos() { }

        public Plazos(int capacity) : base(capacity) { }

        public Plazos(IEnumerable<Plazo> list) : base(list) { }
    }
}
