/*
 * Holds an order id and a delivery id alongside an OrdenTransporte and an Entregas value.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    public class OrdenTransporteEntregasModel
    {
        public uint IdOrden { get; set; }
        public uint IdEntrega { get; set; }
        public OrdenTransporte Orden { get; set; }
        public Entregas Entregas { get; set; }
    }
}
