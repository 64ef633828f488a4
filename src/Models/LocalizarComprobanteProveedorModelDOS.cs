/*
 * Same keys as LocalizarComprobanteProveedorModel, supplier id, RFC and type, plus a
 * proveedorrecibir string.
 */
namespace Nyx.Models
{
    public class LocalizarComprobanteProveedorModelDOS
    {
        public uint IdProveedor { get; set; }
        public string RFC { get; set; }
        public string proveedorrecibir { get; set; }
        public Entities.TipoComprobanteProveedor Tipo { get; set; }
    }
}
