/*
 * Carries a seller id and the lookup data for starting a sale: branches, regions, credit policies,
 * countries, states, cities, employees, a client and an address.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    public class VentaInitModel
    {
        public uint IdVendedor { get; set; }
        public Sucursales Sucursales { get; set; }
        public Regiones Regiones { get; set; }
        public PoliticasCredito Politicas { get; set; }
        public Paises Paises { get; set; }
        public Estados Estados { get; set; }
        public Ciudades Ciudades { get; set; }
        public Cliente Cliente { get; set; }
        /// <summary>
        /// RFC holds a whole RazonSocial entity, not a string.
        /// </summary>
        public RazonSocial RFC { get; set; }
        public Empleados Empleados { get; set; }
        public Direccion Direccion { get; set; }
    }
}
