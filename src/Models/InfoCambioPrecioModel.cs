/*
 * Groups Regiones, Precios and ArticuloPrecios entities with a decimal Costo that defaults to
 * zero.
 */
namespace Nyx.Models
{
    public class InfoCambioPrecioModel
    {
        public Entities.Regiones Regiones { get; set; }
        public Entities.Precios Precios { get; set; }
        public Entities.ArticuloPrecios Importes { get; set; }
        public decimal Costo { get; set; }
    }
}
