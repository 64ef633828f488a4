using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>Places an article in a group, such as a discount package.</summary>
    public class Clasificacion
    {
        public uint Id { get; set; }
        public uint IdDescuento { get; set; }
        public uint IdArticulo { get; set; }
    }

    public class Clasificaciones : List<Clasificacion>
    {
        public Clasificaciones() { }

        public Clasificaciones(int capacity) : base(capacity) { }

        public Clasificaciones(IEnumerable<Clasificacion> list) : base(list) { }
    }
}
