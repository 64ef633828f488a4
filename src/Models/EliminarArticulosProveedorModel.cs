/*
 * Pairs one supplier id with an array of unsigned ids, null until set.
 */
namespace Nyx.Models
{
    public class EliminarArticulosProveedorModel
    {
        public uint IdProveedor { get; set; }
        public uint[] Ids { get; set; }
    }
}
