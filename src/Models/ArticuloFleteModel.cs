/*
 * Holds a Flete entity plus a page number and a record count, both unsigned.
 */
namespace Nyx.Models
{
    public class ArticuloFleteModel
    {
        public uint Pagina { get; set; }
        public uint Registros { get; set; }
        public Nyx.Entities.Flete Flete { get; set; }
    }
}
