using Nyx.Entities;

namespace Nyx.Models
{
    /// <summary>Line filter with paging, or the line and characteristic to link or unlink.</summary>
    public class LineaCaracteristicaModel
    {
        public Linea Linea { get; set; }
        public uint IdLinea { get; set; }
        public uint IdCaracteristica { get; set; }
        public uint Pagina { get; set; }
        public uint Registros { get; set; }
    }
}
