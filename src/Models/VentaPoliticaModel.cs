/*
 * Groups a Venta with a FormaCredito, a Plazo and a Periodo in one model.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    public class VentaPoliticaModel
    {
        public Venta Venta { get; set; }
        public FormaCredito Forma { get; set; }
        public Plazo Plazo { get; set; }
        public Periodo Periodo { get; set; }
    }
}
