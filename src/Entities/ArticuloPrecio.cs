/*
 * Holds the amount of one price type for an article in one region, plus a list of these rows that
 * can be built empty, with a starting capacity, or as a copy of a sequence.
 */
using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>The amount of one price type for an article in a region.</summary>
    public class ArticuloPrecio
    {
        public uint Id { get; set; }
        public uint IdArticulo { get; set; }
        public uint IdRegion { get; set; }
        public uint IdPrecio { get; set; }
        public decimal Importe { get; set; }
        public Status Status { get; set; }
    }

    public class ArticuloPrecios : List<ArticuloPrecio>
    {
        public ArticuloPrecios() { }

        public ArticuloPrecios(int capacity) : base(capacity) { }

        public ArticuloPrecios(IEnumerable<ArticuloPrecio> list) : base(list) { }
    }
}
