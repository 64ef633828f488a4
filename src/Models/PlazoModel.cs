/*
 * Search filter: a Plazo as criteria plus Pagina and Registros paging values.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    public class PlazoModel
    {
        public Plazo Plazo { get; set; }
        public uint Pagina { get; set; }
        public uint Registros { get; set; }
    }
}
