/*
 * Filters for cajas: a branch id, a series string, a Status, and unsigned page and record counts.
 */
namespace Nyx.Models
{
    public class CajasModel
    {
        public uint IdSucursal { get; set; }
        public string Serie { get; set; }
        public Entities.Status Status { get; set; }
        public uint Pagina { get; set; }
        public uint Registros { get; set; }
    }
}
