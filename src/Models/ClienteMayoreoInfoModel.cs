/*
 * Groups a ClienteMayoreo, its ClienteAddColumns data and a RazonesSociales value into a single
 * model.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    public class ClienteMayoreoInfoModel
    {
        public ClienteMayoreo Cliente { get; set; }
        public ClienteAddColumns Clientecel { get; set; }
        public RazonesSociales Razones { get; set; }

    }
}
