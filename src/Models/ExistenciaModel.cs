/*
 * Article id, branch id and a quantity, all uint, so the quantity cannot go below zero.
 */
namespace Nyx.Models
{
    public class ExistenciaModel
    {
        public uint IdArticulo { get; set; }
        public uint IdSucursal { get; set; }
        public uint Cantidad { get; set; }
    }
}
