using System;
using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>
    /// The document a delivery comes from: a sale to deliver to its customer, or a stock request between
    /// branches (a transfer without cost, which moves goods but sells nothing).
    /// </summary>
    public enum TipoOrigenEntrega
    {
        Ninguno = 0,
        Venta = 1,
        VentaAEntregar = Venta,
        TrasladoSinCosto = 2
    }

    /// <summary>A delivery to a customer, or a transfer to the branch that asked for the goods; Almacenable: goods kept in stock.</summary>
    public enum TipoEntrega
    {
        Ninguno = 0,
        Venta = 1,
        Traspaso = 2,
        Almacenable = 3
    }

    /// <summary>
    /// A transport order is captured Pendiente (deliveries are assigned to it), Procesada once dispatched (the
    /// goods left their branches) and Finalizada when back (the goods arrived). Todos means "any" in a filter.
    /// </summary>
    public enum StatusOrdenTransporte
    {
        Todos = 0,
        Pendiente = 1,
        Procesada = 2,
        Finalizada = 3,
        Cancelada = 4
    }

    public class OrdenTransporte
    {
        public uint Id { get; set; }
        public uint IdSucursal { get; set; }
        public uint IdVehiculo { get; set; }
        public uint IdChofer { get; set; }
        public uint KmInicial { get; set; }
        public uint KmFinal { get; set; }
        public DateTime FechaSalida { get; set; }
        public DateTime FechaRetorno { get; set; }
        public StatusOrdenTransporte Status { get; set; }
        public Empleado Chofer { get; set; }
        public Vehiculo Vehiculo { get; set; }
        public EntregasOrigen Entregas { get; set; }
    }

    public class OrdenesTransporte : List<OrdenTransporte>
    {
        public OrdenesTransporte() { }

        public OrdenesTransporte(int capacity) : base(capacity) { }

        public OrdenesTransporte(IEnumerable<OrdenTransporte> list) : base(list) { }
    }

    /// <summary>A delivery carried by a transport order (Cancelado once taken off it).</summary>
    public class EntregaOrden
    {
        public uint Id { get; set; }
        public uint IdOrdenTransporte { get; set; }
        public uint IdEntrega { get; set; }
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

    /// <summary>A delivery of an order with the branches it goes from and to, and the customer (filled by the reports).</summary>
    public class EntregaOrigen : Entrega
    {
        public Sucursal SucursalOrigen { get; set; }
        public Sucursal SucursalDestino { get; set; }
        public Cliente Cliente { get; set; }
    }

    public class EntregasOrigen : List<EntregaOrigen>
    {
        public EntregasOrigen() { }

        public EntregasOrigen(int capacity) : base(capacity) { }

        public EntregasOrigen(IEnumerable<EntregaOrigen> list) : base(list) { }
    }
}
