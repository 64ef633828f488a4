/*
 * Bundles a FormasCredito value with a PoliticasCredito value in one model.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    public class InfoClasificacionesPoliticasModel
    {
        public FormasCredito Formas { get; set; }
        public PoliticasCredito Politicas { get; set; }
    }
}
