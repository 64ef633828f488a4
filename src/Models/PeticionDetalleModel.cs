using Nyx.Entities;

namespace Nyx.Models
{
    /// <summary>A line to add to a request, supplied by branch IdSucursal.</summary>
    public class PeticionDetalleModel
    {
        public uint IdSucursal { get; set; }
        public Peticion Peticion { get; set; }
        public DetallePeticion Detalle { get; set; }
    }
}
