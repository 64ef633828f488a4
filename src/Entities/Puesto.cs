using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>A position; employees hold one through Empleado.IdPuesto.</summary>
    public class Puesto
    {
        public uint Id { get; set; }
        public string Nombre { get; set; }
        public Status Status { get; set; }
    }

    public class Puestos : List<Puesto>
    {
        /// <summary>Ids of the records that a bulk cancel changed; the others are returned as they stand.</summary>
        public List<uint> RegistrosModificados { get; } = new List<uint>();

        public Puestos() { }

        public Puestos(int capacity) : base(capacity) { }

        public Puestos(IEnumerable<Puesto> list) : base(list) { }
    }
}
