/*
 * Holds a Comprobante, a MetodoPago and a Cheque entity together with an unsigned movement id.
 */
namespace Nyx.Models
{
    public class PagoSustitucionModel
    {
        public Entities.Comprobante Comprobante { get; set; }
        public Entities.MetodoPago MetodoPago { get; set; }
        public Entities.Cheque Cheque { get; set; }
        public uint IdMovimiento { get; set; }
    }
}
