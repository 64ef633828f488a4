using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>Places a discount on a policy, or with IdPolitica 0 on every policy of credit form IdFormaCredito.</summary>
    public class ClasificacionPolitica
    {
        public uint Id { get; set; }
        public uint IdDescuento { get; set; }
        public uint IdFormaCredito { get; set; }
        public uint IdPolitica { get; set; }
    }

    public class ClasificacionesPolitica : List<ClasificacionPolitica>
    {
        public ClasificacionesPolitica() { }

        public ClasificacionesPolitica(int capacity) : base(capacity) { }

        public ClasificacionesPolitica(IEnumerable<ClasificacionPolitica> list) : base(list) { }
    }
}
