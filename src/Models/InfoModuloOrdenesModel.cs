using Nyx.Entities;

namespace Nyx.Models
{
    /// <summary>What the transport-order screen of a branch starts with.</summary>
    public class InfoModuloOrdenesModel
    {
        public Empleados Choferes { get; set; }
        public Vehiculos Vehiculos { get; set; }
        public Sucursales SucursalesDelGrupo { get; set; }
        public Sucursales Sucursales { get; set; }
    }
}
