/*
 * Bundles a Cliente entity with a Lugar value in one model.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    public class ClienteDireccionModel
    {
        public Entities.Cliente Cliente { get; set; }
        public Lugar Lugar { get; set; }
    }
}
