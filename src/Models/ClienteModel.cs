/*
 * Search filter: a Cliente entity as criteria plus Pagina and Registros paging values.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    public class ClienteModel
    {
        public Entities.Cliente Cliente { get; set; }
        public uint Pagina { get; set; }
        public uint Registros { get; set; }
    }
}
