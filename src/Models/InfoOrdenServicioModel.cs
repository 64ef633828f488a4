/*
 * Pairs a service order with its follow-up notes.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    public class InfoOrdenServicioModel
    {
        public OrdenServicio Servicio { get; set; }
        public SeguimientosServicio Seguimientos { get; set; }
    }
}
