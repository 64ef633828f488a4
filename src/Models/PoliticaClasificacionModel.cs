/*
 * Bundles a PoliticasCredito value with a ClasificacionesPolitica value in one model.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    public class PoliticaClasificacionModel
    {
        public PoliticasCredito Politicas { get; set; }
        public ClasificacionesPolitica Clasificaciones { get; set; }
    }
}
