/*
 * Wraps a single array of unsigned ids; the array is null until set.
 */
namespace Nyx.Models
{
    public class AutorizarPagosProveedorModel
    {
        public uint[] Ids { get; set; }
    }
}
