/*
 * Aggregates what is shown about one Venta: its Articulos, Pagos, Comprobantes, transport orders
 * with their deliveries, the physical, available and fiscal stock movements, and its
 * Cancelaciones.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    public class InfoVentaModel
    {
        public Venta Venta { get; set; }
        public Articulos Articulos { get; set; }
        public Pagos Pagos { get; set; }
        public Comprobantes Comprobantes { get; set; }
        public OrdenesTransporte OrdenesTransporte { get; set; }
        public EntregasOrden Entregas { get; set; }
        public ExistenciasFisicas MovimientosFisicos { get; set; }
        public ExistenciasDisponibles MovimientosDisponibles { get; set; }
        public ExistenciasFiscales MovimientosFiscales { get; set; }
        public Cancelaciones Cancelaciones { get; set; }
    }
}
