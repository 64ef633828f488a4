using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>A branch assigned to an employee; Nombre and Status are the branch's.</summary>
    public class SucursalPersonal
    {
        public uint IdSucursal { get; set; }
        public uint IdPersonal { get; set; }
        /// <summary>The employee's default branch.</summary>
        public bool Predeterminada { get; set; }
        public string Nombre { get; set; }
        public Status Status { get; set; }
        /// <summary>The whole branch, filled by the "complete" lookups.</summary>
        public Sucursal Sucursal { get; set; }
    }

    public class SucursalesPersonal : List<SucursalPersonal>
    {
        public SucursalesPersonal() { }

        public SucursalesPersonal(int capacity) : base(capacity) { }

        public SucursalesPersonal(IEnumerable<SucursalPersonal> list) : base(list) { }
    }
}
