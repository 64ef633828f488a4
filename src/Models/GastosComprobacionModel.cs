/*
 * Pairs an expense with one proof to save for it.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    public class GastosComprobacionModel
    {
        public Gasto Gasto { get; set; }
        public Comprobacion Comprobacion { get; set; }
    }
}
