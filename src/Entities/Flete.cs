/*
 * Holds the freight amount between an origin branch and a destination branch, with a state and a
 * list type.
 */
using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>Freight rate from one branch to another.</summary>
    public class Flete
    {
        public uint Id { get; set; }
        public uint IdOrigen { get; set; }
        public uint IdDestino { get; set; }
        /// <summary>
        /// Decimal, so the rate keeps exact cents.
        /// </summary>
        public decimal Importe { get; set; }
        public Status Status { get; set; }
    }

    public class Fletes : List<Flete>
    {
        public Fletes() { }

        public Fletes(int capacity) : base(capacity) { }

        public Fletes(IEnumerable<Flete> list) : base(list) { }
    }
}
