using Nyx.Entities;

namespace Nyx.Models
{
    /// <summary>An installation with its lines as the breakdown report shows them.</summary>
    public class DesgloseInstalacionModel
    {
        public Instalacion Instalacion { get; set; }
        public DetallesInstalacion DesgloseDetalles { get; set; }
    }
}
