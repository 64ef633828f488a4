using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>What a price is for; Todos means "any" in a filter.</summary>
    public enum TipoPrecio
    {
        Todos = 0,
        Venta = 1,
        Compra = 2
    }

    /// <summary>A price type (a price list), e.g. base or offer price.</summary>
    public class Precio
    {
        public uint Id { get; set; }
        public string Nombre { get; set; }
        public TipoPrecio Tipo { get; set; }
        public Status Status { get; set; }
    }

    public class Precios : List<Precio>
    {
        public Precios() { }

        public Precios(int capacity) : base(capacity) { }

        public Precios(IEnumerable<Precio> list) : base(list) { }
    }
}
