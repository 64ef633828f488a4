/*
 * Pairs an expense with the installations it covers.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    public class GastoModel
    {
        public Gasto Gasto { get; set; }
        public Instalaciones Instalaciones { get; set; }
    }
}
