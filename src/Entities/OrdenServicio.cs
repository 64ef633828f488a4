/*
 * Describes an article sent to a workshop for repair. It records where the article came from
 * (customer or store), the customer's voucher, and where it is to be handed back. Follow-up notes
 * hang off the order by IdOrden. A supplier's exchange authorization and a credit-note voucher
 * each link back through IdServicio. The order moves through StatusOrdenServicio, and its closing
 * date stays DateTime.MinValue until it is set.
 */
using System;
using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>A customer's article (Directo) or the store's; Todos means "any".</summary>
    public enum OrigenServicio
    {
        Todos = 0,
        Directo = 1,
        /// <summary>
        /// Has the same value as Directo, so Cliente and Directo are interchangeable and either
        /// name may print for 1.
        /// </summary>
        Cliente = Directo,
        Tienda = 2
    }

    /// <summary>Procesada: at the workshop; Todos means "any".</summary>
    public enum StatusOrdenServicio
    {
        Todos = 0,
        Pendiente = 1,
        Procesada = 2,
        Finalizada = 3,
        Cancelada = 4
    }

    /// <summary>An article sent to a workshop; IdSucursalEntrega: where it is handed back.</summary>
    public class OrdenServicio
    {
        public uint Id { get; set; }
        public DateTime Fecha { get; set; }
        public OrigenServicio Origen { get; set; }
        public uint IdSucursal { get; set; }
        public uint IdAlmacen { get; set; }
        public uint IdTaller { get; set; }
        /// <summary>
        /// Zero when the article was not tied to a sale.
        /// </summary>
        public uint IdVenta { get; set; }
        public uint IdArticulo { get; set; }
        public string DescripcionArticulo { get; set; }
        public string Serie { get; set; }
        public string Componentes { get; set; }
        public string Sintoma { get; set; }
        public string Gravedad { get; set; }
        public string Observaciones { get; set; }
        public string Reporta { get; set; }
        /// <summary>
        /// A numeric id, while NombreCliente keeps the name as text; both are stored, and neither
        /// is looked up from the other here.
        /// </summary>
        public uint Cliente { get; set; }
        public string NombreCliente { get; set; }
        /// <summary>The customer's voucher (Factura, not a column).</summary>
        public TipoComprobante TipoComprobante { get; set; }
        public string SerieComprobante { get; set; }
        public uint FolioComprobante { get; set; }
        /// <summary>
        /// A reference left null until loaded, separate from the type, series and folio fields that
        /// identify the voucher.
        /// </summary>
        public Comprobante Factura { get; set; }
        public string OrdenServtaller { get; set; }
        public string Foldevolucion { get; set; }
        public bool PedidoNegativo { get; set; }
        /// <summary>
        /// A bool flag on the order; the authorization itself lives in a CartaCambio record
        /// pointing back here through IdServicio.
        /// </summary>
        public bool CartaCambio { get; set; }
        public uint IdSucursalEntrega { get; set; }
        public DateTime FechaFinalizacion { get; set; }
        public uint CreadoPor { get; set; }
        public StatusOrdenServicio Status { get; set; }
    }

    /// <summary>
    /// Free-text case notes; several may share one IdOrden, ordered only by Fecha.
    /// </summary>
    public class SeguimientoServicio
    {
        public uint Id { get; set; }
        public uint IdOrden { get; set; }
        public DateTime Fecha { get; set; }
        public string Caso { get; set; }
        public uint CreadoPor { get; set; }
    }

    /// <summary>The supplier's authorization to exchange the article.</summary>
    public class CartaCambio
    {
        public uint Id { get; set; }
        public uint IdServicio { get; set; }
        public uint IdProveedor { get; set; }
        public string Autorizacion { get; set; }
        public DateTime Fecha { get; set; }
    }

    /// <summary>
    /// A plain link row, so one service order can have several credit-note vouchers.
    /// </summary>
    public class OrdenServicioNotacredito
    {
        public uint Id { get; set; }
        public uint IdServicio { get; set; }
        public uint IdComprobante { get; set; }
    }

    public class OrdenesServicio : List<OrdenServicio>
    {
        public OrdenesServicio() { }

        public OrdenesServicio(int capacity) : base(capacity) { }

        public OrdenesServicio(IEnumerable<OrdenServicio> list) : base(list) { }
    }

    public class SeguimientosServicio : List<SeguimientoServicio>
    {
        public SeguimientosServicio() { }

        public SeguimientosServicio(int capacity) : base(capacity) { }

        public SeguimientosServicio(IEnumerable<SeguimientoServicio> list) : base(list) { }
    }

    public class OrdenesServicioNotacredito : List<OrdenServicioNotacredito>
    {
        public OrdenesServicioNotacredito() { }

        public OrdenesServicioNotacredito(int capacity) : base(capacity) { }

        public OrdenesServicioNotacredito(IEnumerable<OrdenServicioNotacredito> list) : base(list) { }
    }
}
