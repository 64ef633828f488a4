/*
 * Holds a VAT rate with its active state, plus a list of rates.
 */
using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>A VAT rate in percent.</summary>
    public class IVA
    {
        public uint Id { get; set; }
        /// <summary>
        /// Kept in percent, so with 16 a base of 200 gives 200 * 16 / 100 = 32 of tax.
        /// </summary>
        public decimal Porcentaje { get; set; }
        public Status Status { get; set; }
    }

    public class IVAs : List<IVA>
    {
        public IVAs() { }

        public IVAs(int capacity) : base(capacity) { }

        public IVAs(IEnumerable<IVA> list) : base(list) { }
    }
}
