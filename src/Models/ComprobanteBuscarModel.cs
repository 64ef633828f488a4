/*
 * Holds a string and a uint; Proveedor is private, so code outside this class cannot read or set
 * it.
 */
namespace Nyx.Models
{
    public class ComprobanteBuscarModel
    {
        private Entities.ComprobanteProveedorCopySol Proveedor { get; set; }

        public string cfdiconvertir { get; set; }

        public uint Cfdicomprobante { get; set; }
    }
}
