/*
 * Holds one article and branch with three unsigned quantities, Fisica, Disponible and Fiscal, kept
 * independent of each other.
 */
namespace Nyx.Models
{
    public class ExistenciasModel
    {
        public uint IdArticulo { get; set; }
        public uint IdSucursal { get; set; }
        public uint Fisica { get; set; }
        public uint Disponible { get; set; }
        public uint Fiscal { get; set; }
    }
}
