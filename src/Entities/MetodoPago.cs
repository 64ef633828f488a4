using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>A payment method (the cash-desk module extends it).</summary>
    public class MetodoPago
    {
        public uint Id { get; set; }
        public string Nombre { get; set; }
        public Status Status { get; set; }
    }

    public class MetodosPago : List<MetodoPago>
    {
        public MetodosPago() { }

        public MetodosPago(int capacity) : base(capacity) { }

        public MetodosPago(IEnumerable<MetodoPago> list) : base(list) { }
    }
}
