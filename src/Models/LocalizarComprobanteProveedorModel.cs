/*
 * Lookup keys for a supplier comprobante: an unsigned supplier id, an RFC string and a comprobante
 * type.
 */
namespace Nyx.Models
{
    public class LocalizarComprobanteProveedorModel
    {
       
        public uint IdProveedor { get; set; }

       
        public string RFC { get; set; }

      
        public Entities.TipoComprobanteProveedor Tipo { get; set; }
    }
}
