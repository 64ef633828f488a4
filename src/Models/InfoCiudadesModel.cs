/*
 * Bundles the Ciudades, Estados and Paises entity values into one model.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    public class InfoCiudadesModel
    {
        public Entities.Ciudades Ciudades { get; set; }
        public Entities.Estados Estados { get; set; }
        public Entities.Paises Paises { get; set; }
    }
}
