/*
 * Defines sales with their lines and deliveries. A Venta carries its customer, billing and policy
 * ids, its stored totals, and references to the loaded customer, lines and deliveries. Each
 * DetalleVenta counts units ordered, cancelled and delivered. An Entrega moves a quantity of one
 * article, from a physical stock entry or a distribution document, between branches. The enums
 * have upper-case aliases that share their values, so either spelling names the same member.
 */
using System;
using System.Collections.Generic;

namespace Nyx.Entities
{
    public enum TipoVenta
    {
        /// <summary>
        /// Zero is the default, so a sale whose type is never set reads as Ninguno.
        /// </summary>
        Ninguno = 0,
        Venta = 1,
        /// <summary>
        /// Same value as Venta, so MENUDEO == TipoVenta.Venta, and ToString on 1 may print either
        /// name.
        /// </summary>
        MENUDEO = Venta,
        Mayoreo = 2,
        MAYOREO = Mayoreo,
        Apartado = 3,
        APARTADO = Apartado,
        Cotizacion = 4,
        Pedido = 5
    }

    /// <summary>
    /// A sale is captured Pendiente; processing it waits PorAutorizar while an authorization is pending, then
    /// leaves a layaway Apartado until it is paid and finished, and any other sale PorEntregar until delivered.
    /// </summary>
    public enum StatusVenta
    {
        Todos = 0,
        Pendiente = 1,
        PorAutorizar = 2,
        Apartado = 3,
        PorEntregar = 4,
        Entregada = 5,
        Cancelada = 6
    }

    public class Venta
    {
        public uint Id { get; set; }
        public TipoVenta Tipo { get; set; }
        public uint IdSucursal { get; set; }
        public uint IdCliente { get; set; }
        public string NombreCliente { get; set; }
        public uint IdRazonSocial { get; set; }
        public uint IdDireccion { get; set; }
        public uint IdPolitica { get; set; }
        public uint IdVendedor { get; set; }
        public int RegimenFiscal { get; set; }
        public DateTime FechaVenta { get; set; }
        /// <summary>
        /// Stored, not summed from Detalle here, so it stays as loaded even if the lines change.
        /// </summary>
        public decimal Importe { get; set; }
        public Logical Facturada { get; set; }
        public Logical Cobrada { get; set; }
        public StatusVenta Status { get; set; }
        /// <summary>
        /// Kept beside Importe; nothing in this type derives one from the other.
        /// </summary>
        public decimal Saldo { get; set; }
        /// <summary>
        /// Cliente, RazonSocial, Detalle and Entregas are references left null until the caller
        /// loads them.
        /// </summary>
        public Cliente Cliente { get; set; }
        public RazonSocial RazonSocial { get; set; }
        public DetallesVenta Detalle { get; set; }
        public Entregas Entregas { get; set; }
    }

    public class Ventas : List<Venta>
    {
        public Ventas() { }

        public Ventas(int capacity) : base(capacity) { }

        public Ventas(IEnumerable<Venta> list) : base(list) { }
    }

    public class DetalleVenta
    {
        public uint Id { get; set; }
        public uint IdVenta { get; set; }
        public uint IdArticulo { get; set; }
        public string Descripcion { get; set; }
        public uint Cantidad { get; set; }
        public decimal Precio { get; set; }
        /// <summary>
        /// A stored amount, not recomputed from Cantidad times Precio in this type.
        /// </summary>
        public decimal Importe { get; set; }
        /// <summary>
        /// Cancelados and Entregados are uint counts on the line.
        /// </summary>
        public uint Cancelados { get; set; }
        public uint Entregados { get; set; }
        /// <summary>The article's cost when sold.</summary>
        public decimal CostoUnitario { get; set; }
    }

    public class DetallesVenta : List<DetalleVenta>
    {
        public DetallesVenta() { }

        public DetallesVenta(int capacity) : base(capacity) { }

        public DetallesVenta(IEnumerable<DetalleVenta> list) : base(list) { }
    }

    public class Entrega
    {
        public uint Id { get; set; }
        public uint IdVenta { get; set; }
        public uint IdArticulo { get; set; }
        public uint Cantidad { get; set; }
        public DateTime Fecha { get; set; }
        /// <summary>
        /// Points to the physical stock entry the units came from.
        /// </summary>
        public uint IdExistenciaFisica { get; set; }
        public Status Status { get; set; }
        /// <summary>Distribution: the document it comes from, the branch the goods leave and the one that asked for them.</summary>
        public TipoOrigenEntrega Origen { get; set; }
        public uint IdOrigen { get; set; }
        public uint IdSucursal { get; set; }
        public uint IdSucursalSolicita { get; set; }
        public TipoEntrega Tipo { get; set; }
        public string Descripcion { get; set; }
    }

    public class Entregas : List<Entrega>
    {
        public Entregas() { }

        public Entregas(int capacity) : base(capacity) { }

        public Entregas(IEnumerable<Entrega> list) : base(list) { }
    }
}
