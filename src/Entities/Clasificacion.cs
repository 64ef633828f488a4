using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>
    /// Places an article in a group, such as a discount package or a policy: article IdArticulo, or with
    /// IdArticulo 0 every article of the brand, line and extension (0: any).
    /// </summary>
    public class Clasificacion
    {
        public uint Id { get; set; }
        public uint IdDescuento { get; set; }
        public uint IdPolitica { get; set; }
        public uint IdMarca { get; set; }
        public uint IdLinea { get; set; }
        public uint IdExtension { get; set; }
        public uint IdArticulo { get; set; }
    }

    public class Clasificaciones : List<Clasificacion>
    {
        public Clasificaciones() { }

        public Clasificaciones(int capacity) : base(capacity) { }

        public Clasificaciones(IEnumerable<Clasificacion> list) : base(list) { }
    }
}
