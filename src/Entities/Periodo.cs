using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>A payment period: the days between two payments of a credit.</summary>
    public class Periodo
    {
        public uint Id { get; set; }
        public string Nombre { get; set; }
        public uint Dias { get; set; }
        public Status Status { get; set; }
    }

    public class Periodos : List<Periodo>
    {
        public Periodos() { }

        public Periodos(int capacity) : base(capacity) { }

        public Periodos(IEnumerable<Periodo> list) : base(list) { }
    }
}
