/*
 * Search filter: a PoliticaCredito as criteria plus Pagina and Registros paging values.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    public class PoliticaCreditoModel
    {
        public PoliticaCredito Politica { get; set; }
        public uint Pagina { get; set; }
        public uint Registros { get; set; }
    }
}
