/*
 * Defines purchase orders and quotations and their lines. The header and each line carry the same
 * StatusOrdenCompra, so one line can be cancelled while the order stays pending. OrdenCompraDOS
 * extends the order with the supplier's name for listings.
 */
using System;
using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>Todos means "any" in a filter.</summary>
    public enum TipoOrdenCompra
    {
        Todos = 0,
        Orden = 1,
        Cotizacion = 2
    }

    /// <summary>State of a purchase order and of its lines; Todos means "any" in a filter.</summary>
    public enum StatusOrdenCompra
    {
        Todos = 0,
        Pendiente = 1,
        Cancelada = 2,
        /// <summary>A purchase received against it was processed.</summary>
        Surtida = 3
    }

    public class OrdenCompra
    {
        public uint Id { get; set; }
        public uint IdSucursal { get; set; }
        public uint IdProveedor { get; set; }
        public uint IdPolitica { get; set; }
        public TipoOrdenCompra Tipo { get; set; }
        public string Descripcion { get; set; }
        /// <summary>
        /// Kept on the order itself, so every line of one order shares a single tax rate.
        /// </summary>
        public decimal PorcentajeImpuesto { get; set; }
        /// <summary>
        /// Stored, not computed from Detalles, so it can disagree with Cantidad times Costo summed
        /// over the lines.
        /// </summary>
        public decimal Importe { get; set; }
        public DateTime Fecha { get; set; }
        public DateTime FechaEntrega { get; set; }
        /// <summary>The employee who saved it last.</summary>
        public uint ModificadoPor { get; set; }
        public StatusOrdenCompra Status { get; set; }
        /// <summary>Its lines (not a column).</summary>
        public DetallesOrdenCompra Detalles { get; set; }
    }

    /// <summary>
    /// Usable anywhere an OrdenCompra is expected. OrdenesCompraDOS, however, is a List of this
    /// type and is not convertible to OrdenesCompra, because List&lt;T&gt; is invariant.
    /// </summary>
    public class OrdenCompraDOS : OrdenCompra
    {
        public string NombreProveedor { get; set; }
    }

    public class DetalleOrdenCompra
    {
        public uint Id { get; set; }
        public uint IdOrden { get; set; }
        public uint IdArticulo { get; set; }
        /// <summary>
        /// A uint, so a negative quantity cannot be stored.
        /// </summary>
        public uint Cantidad { get; set; }
        public decimal Costo { get; set; }
        public StatusOrdenCompra Status { get; set; }
    }

    public class OrdenesCompra : List<OrdenCompra>
    {
        public OrdenesCompra() { }

        public OrdenesCompra(int capacity) : base(capacity) { }

        public OrdenesCompra(IEnumerable<OrdenCompra> list) : base(list) { }
    }

    public class OrdenesCompraDOS : List<OrdenCompraDOS>
    {
        public OrdenesCompraDOS() { }

        public OrdenesCompraDOS(int capacity) : base(capacity) { }

        public OrdenesCompraDOS(IEnumerable<OrdenCompraDOS> list) : base(list) { }
    }

    public class DetallesOrdenCompra : List<DetalleOrdenCompra>
    {
        public DetallesOrdenCompra() { }

        public DetallesOrdenCompra(int capacity) : base(capacity) { }

        public DetallesOrdenCompra(IEnumerable<DetalleOrdenCompra> list) : base(list) { }
    }
}
