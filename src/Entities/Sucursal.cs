using System.Collections.Generic;

namespace Nyx.Entities
{
    public class Sucursal
    {
        public uint Id { get; set; }
        public uint IdRegion { get; set; }
        public uint IdCiudad { get; set; }
        public string Nombre { get; set; }
        public Status Status { get; set; }
    }

    public class Sucursales : List<Sucursal>
    {
        public Sucursales() { }

        public Sucursales(int capacity) : base(capacity) { }

        public Sucursales(IEnumerable<Sucursal> list) : base(list) { }
    }
}
