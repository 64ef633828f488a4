/*
 * Pairs a SolicitudNotaCredito entity with one SolicitudNCDetalle entity.
 */
namespace Nyx.Models
{
    public class SolicitudNCDetalleModel
    {
        public Entities.SolicitudNotaCredito Solicitud { get; set; }
        public Entities.SolicitudNCDetalle Detalle { get; set; }
    }
}
