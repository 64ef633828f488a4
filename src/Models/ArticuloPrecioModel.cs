using Nyx.Entities;

namespace Nyx.Models
{
    /// <summary>Price filter: price types by Tipo, or articles (text in Articulo) with their prices in IdRegion.</summary>
    public class ArticuloPrecioModel
    {
        public string Articulo { get; set; }
        public uint IdRegion { get; set; }
        public TipoPrecio Tipo { get; set; }
        public Status Status { get; set; }
        public uint Pagina { get; set; }
        public uint Registros { get; set; }
    }
}
