/*
 * Result model pairing an OrdenTransporte with an EntregasOrden value.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    public class OrdenTransporteEntregasResultModel
    {
        public OrdenTransporte Orden { get; set; }
        public EntregasOrden Entregas { get; set; }
    }
}
