/*
 * Gathers the workshops, branches and branch staff that the service-order screens need.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    public class InfoModuloOrdenesServicioModel
    {
        public Talleres Talleres { get; set; }
        public Sucursales Sucursales { get; set; }
        public SucursalesPersonal SucursalesPersonal { get; set; }
    }
}
