/*
 * Bundles a Cliente entity with a RazonesSociales value in one model.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    public class ClienteInfoModel
    {
        public Entities.Cliente Cliente { get; set; }
        public RazonesSociales Razones { get; set; }
    }
}
