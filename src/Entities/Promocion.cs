using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>A promotion attached to a policy; it is activated and cancelled through its status.</summary>
    public class Promocion
    {
        public uint Id { get; set; }
        public uint IdPolitica { get; set; }
        public string Descripcion { get; set; }
        public Status Status { get; set; }
    }

    public class Promociones : List<Promocion>
    {
        public Promociones() { }

        public Promociones(int capacity) : base(capacity) { }

        public Promociones(IEnumerable<Promocion> list) : base(list) { }
    }
}
