/*
 * Bundles a Cancelacion with a DetalleCancelacion value in one model.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    public class DetalleCancelacionModel
    {
        public Cancelacion Cancelacion { get; set; }
        public DetalleCancelacion Detalle { get; set; }
    }
}
