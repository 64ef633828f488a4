/*
 * Bundles one Articulos entity and one Clasificaciones entity; both references start null until
 * assigned.
 */
namespace Nyx.Models
{
    public class ArticuloClasificacionModel
    {
        public Entities.Articulos Articulos { get; set; }
        public Entities.Clasificaciones Clasificaciones { get; set; }
    }
}
