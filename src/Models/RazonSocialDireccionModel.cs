/*
 * Bundles a RazonSocial with a Lugar value in one model.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    public class RazonSocialDireccionModel
    {
        public RazonSocial Razon { get; set; }
        public Lugar Lugar { get; set; }
    }
}
