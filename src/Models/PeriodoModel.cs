/*
 * Search filter: a Periodo as criteria plus Pagina and Registros paging values.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    public class PeriodoModel
    {
        public Periodo Periodo { get; set; }
        public uint Pagina { get; set; }
        public uint Registros { get; set; }
    }
}
