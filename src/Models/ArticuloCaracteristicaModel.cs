using Nyx.Entities;

namespace Nyx.Models
{
    /// <summary>
    /// Article filter (Articulo, IdProveedor, IdSucursal) with paging, or an article's characteristic value to set.
    /// </summary>
    public class ArticuloCaracteristicaModel
    {
        public Articulo Articulo { get; set; }
        public uint IdProveedor { get; set; }
        public uint IdSucursal { get; set; }
        public uint IdArticulo { get; set; }
        public uint IdCaracteristica { get; set; }
        public string Valor { get; set; }
        public uint Pagina { get; set; }
        public uint Registros { get; set; }
    }
}
