using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>A department; employees belong to one through Empleado.IdDepartamento.</summary>
    public class Departamento
    {
        public uint Id { get; set; }
        public string Nombre { get; set; }
        public Status Status { get; set; }
    }

    public class Departamentos : List<Departamento>
    {
        /// <summary>Ids of the records that a bulk cancel changed; the others are returned as they stand.</summary>
        public List<uint> RegistrosModificados { get; } = new List<uint>();

        public Departamentos() { }

        public Departamentos(int capacity) : base(capacity) { }

        public Departamentos(IEnumerable<Departamento> list) : base(list) { }
    }
}
