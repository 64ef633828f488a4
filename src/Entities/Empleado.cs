using System.Collections.Generic;

namespace Nyx.Entities
{
    public class Empleado
    {
        public uint Id { get; set; }
        public string Nombre { get; set; }
        public string Login { get; set; }
        /// <summary>May sign in from any device, not only the registered ones.</summary>
        public bool ExternalAccess { get; set; }
        public uint IdDepartamento { get; set; }
        public uint IdPuesto { get; set; }
        /// <summary>May authorize expenses.</summary>
        public bool AutorizaGasto { get; set; }
        /// <summary>The position of IdPuesto, filled by BMPersonal.ObtenerEmpleado.</summary>
        public Puesto Puesto { get; set; }
        public Status Status { get; set; }
    }

    public class Empleados : List<Empleado>
    {
        public Empleados() { }

        public Empleados(int capacity) : base(capacity) { }

        public Empleados(IEnumerable<Empleado> list) : base(list) { }
    }
}
