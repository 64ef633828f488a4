using System.Collections.Generic;

namespace Nyx.Entities
{
    public class Sucursal
    {
        public uint Id { get; set; }
        public uint IdRegion { get; set; }
        public uint IdCiudad { get; set; }
        public string Nombre { get; set; }
        /// <summary>Group number: branches with the same one form a group.</summary>
        public uint Grupo { get; set; }
        /// <summary>The branch gives technical service.</summary>
        public bool Servicios { get; set; }
        /// <summary>What the branch may sell: sales and layaways, or only one of them.</summary>
        public TipoVentaSucursal TipoVenta { get; set; }
        public uint IdDireccionFacturacion { get; set; }
        public Status Status { get; set; }
    }

    public enum TipoVentaSucursal
    {
        Ambos = 0,
        Ventas = 1,
        Apartados = 2
    }

    /// <summary>What branches share in BMSucursales.ObtenerSucursalesPorGrupo.</summary>
    public enum TipoGrupo
    {
        Grupo = 1,
        Region = 2
    }

    public class Sucursales : List<Sucursal>
    {
        public Sucursales() { }

        public Sucursales(int capacity) : base(capacity) { }

        public Sucursales(IEnumerable<Sucursal> list) : base(list) { }
    }
}
