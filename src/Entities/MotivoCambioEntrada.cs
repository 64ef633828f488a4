using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>A reason why part of a movement is split off (e.g. damaged goods), for entries or exits.</summary>
    public class MotivoCambioEntrada
    {
        public uint Id { get; set; }
        public string Nombre { get; set; }
        public TipoMovimiento Movimiento { get; set; }
        public Status Status { get; set; }
    }

    public class MotivosCambioEntrada : List<MotivoCambioEntrada>
    {
        public MotivosCambioEntrada() { }

        public MotivosCambioEntrada(int capacity) : base(capacity) { }

        public MotivosCambioEntrada(IEnumerable<MotivoCambioEntrada> list) : base(list) { }
    }
}
