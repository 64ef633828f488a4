using System;
using System.Collections.Generic;

namespace Nyx.Entities
{
    public enum TipoOrigenEntrega
    {
        Ninguno = 0,
        VentaAEntregar = 1
    }

    public class OrdenTransporte
    {
        public uint Id { get; set; }
        public TipoOrigenEntrega Origen { get; set; }
        public uint IdOrigen { get; set; }
        public uint IdChofer { get; set; }
        public Status Status { get; set; }
        public Empleado Chofer { get; set; }
    }

    public class OrdenesTransporte : List<OrdenTransporte>
    {
        public OrdenesTransporte() { }

        public OrdenesTransporte(int capacity) : base(capacity) { }

        public OrdenesTransporte(IEnumerable<OrdenTransporte> list) : base(list) { }
    }

    public class EntregaOrden
    {
        public uint Id { get; set; }
        public uint IdOrdenTransporte { get; set; }
        public TipoOrigenEntrega Origen { get; set; }
        public uint IdOrigen { get; set; }
        public uint IdArticulo { get; set; }
        public uint Cantidad { get; set; }
        public Status Status { get; set; }
    }

    public class EntregasOrden : List<EntregaOrden>
    {
        public EntregasOrden() { }

        public EntregasOrden(int capacity) : base(capacity) { }

        public EntregasOrden(IEnumerable<EntregaOrden> list) : base(list) { }
    }
}
