/*
 * Bundles Sucursales, Paises, MetodosPago and Bancos entities into one object; each reference is
 * null until assigned.
 */
namespace Nyx.Models
{
    public class InfoCajaModel
    {
        public Entities.Sucursales Sucursales { get; set; }
        public Entities.Paises Paises { get; set; }
        public Entities.MetodosPago Metodos { get; set; }
        public Entities.Bancos Bancos { get; set; }
    }
}
