/*
 * Pairs a Peticion with an Entregas so both travel as one object.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    public class PeticionEntregasModel
    {
        public Peticion Peticion { get; set; }
        public Entregas Entregas { get; set; }
    }
}
