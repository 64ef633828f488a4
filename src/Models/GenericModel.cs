/*
 * Shared filter by Id, Nombre and Status, with Pagina and Registros paging values.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    public class GenericModel
    {
        public uint Id { get; set; }
        public string Nombre { get; set; }
        public Status Status { get; set; }
        public uint Pagina { get; set; }
        public uint Registros { get; set; }
    }
}
