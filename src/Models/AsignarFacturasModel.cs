/*
 * Pairs an expense with a set of invoice ids to attach to it.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    public class AsignarFacturasModel
    {
        public Gasto Gasto { get; set; }
        public uint[] Ids { get; set; }
    }
}
