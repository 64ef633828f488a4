/*
 * Search filter: a FormaCredito as criteria plus Pagina and Registros paging values.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    public class FormaCreditoModel
    {
        public FormaCredito Forma { get; set; }
        public uint Pagina { get; set; }
        public uint Registros { get; set; }
    }
}
