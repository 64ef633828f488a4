/*
 * Wraps one Proveedor entity with unsigned page and record values.
 */
namespace Nyx.Models
{
    public class ProveedorModel
    {
        public Entities.Proveedor Proveedor { get; set; }
        public uint Pagina { get; set; }
        public uint Registros { get; set; }
    }
}
