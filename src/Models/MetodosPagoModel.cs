/*
 * Holds a Status filter with unsigned page and record values.
 */
namespace Nyx.Models
{
    public class MetodosPagoModel
    {
        public Entities.Status Status { get; set; }
        public uint Pagina { get; set; }
        public uint Registros { get; set; }
    }
}
