/*
 * Groups one PoliticaCredito with a Plazo, a Periodo and a FormaCredito into a single model.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    public class InfoPoliticaModel
    {
        public PoliticaCredito Politica { get; set; }
        public Plazo Plazo { get; set; }
        public Periodo Periodo { get; set; }
        public FormaCredito FormaCredito { get; set; }
    }
}
