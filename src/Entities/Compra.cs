/*
 * Defines purchases from a supplier, their lines, article cost records and list types, plus the
 * state enum they share. Compra keeps most values in protected fields behind its properties, so a
 * derived class can read and set them directly. Id, IdComprobante and Detalles are auto-properties
 * without such a field, so a derived class reaches them only through the property. The reports add
 * Importe and Impuesto to get a purchase's total.
 */
using System;
using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>State of a purchase and of its lines; Todos means "any" in a filter.</summary>
    public enum StatusCompra
    {
        Todos = 0,
        Pendiente = 1,
        Procesada = 2,
        Cancelada = 3
    }

    /// <summary>A purchase from a supplier; the report copy (CompraInfo) writes the protected fields behind the properties.</summary>
    public class Compra
    {
        protected uint _idOrden, _idSucursal, _idProveedor, _idPolitica;
        protected string _factura, _descripcion, _politica, _proveedor;
        protected DateTime _fecha, _fechaFactura, _fechaEntrega;
        protected decimal _porcentajeImpuesto, _impuesto, _importe;
        protected StatusCompra _status;

        public uint Id { get; set; }
        public uint IdOrden { get => _idOrden; set => _idOrden = value; }
        public uint IdSucursal { get => _idSucursal; set => _idSucursal = value; }
        public uint IdProveedor { get => _idProveedor; set => _idProveedor = value; }
        public uint IdPolitica { get => _idPolitica; set => _idPolitica = value; }
        /// <summary>The supplier CFDI of its invoice (0: none); saving the purchase assigns it.</summary>
        public uint IdComprobante { get; set; }
        public string Factura { get => _factura; set => _factura = value; }
        public DateTime Fecha { get => _fecha; set => _fecha = value; }
        public DateTime FechaFactura { get => _fechaFactura; set => _fechaFactura = value; }
        public DateTime FechaEntrega { get => _fechaEntrega; set => _fechaEntrega = value; }
        public string Descripcion { get => _descripcion; set => _descripcion = value; }
        /// <summary>
        /// Decimal, like Impuesto and Importe, so tax and totals keep exact cents. Nothing here
        /// ties Impuesto to Importe times this percentage.
        /// </summary>
        public decimal PorcentajeImpuesto { get => _porcentajeImpuesto; set => _porcentajeImpuesto = value; }
        public decimal Impuesto { get => _impuesto; set => _impuesto = value; }
        public decimal Importe { get => _importe; set => _importe = value; }
        public StatusCompra Status { get => _status; set => _status = value; }
        /// <summary>The names of its policy and supplier (not columns).</summary>
        public string NombrePolitica { get => _politica; set => _politica = value; }
        public string NombreProveedor { get => _proveedor; set => _proveedor = value; }
        /// <summary>Its lines, when asked for (not a column).</summary>
        public DetallesCompra Detalles { get; set; }
    }

    public class DetalleCompra
    {
        public uint Id { get; set; }
        public uint IdCompra { get; set; }
        public uint IdArticulo { get; set; }
        /// <summary>
        /// A uint, so a line cannot hold a negative quantity.
        /// </summary>
        public uint Cantidad { get; set; }
        public decimal Costo { get; set; }
        public StatusCompra Status { get; set; }
    }

    /// <summary>
    /// Flattens one purchase of an article into the article, purchase, supplier, cost and date,
    /// without the purchase's lines.
    /// </summary>
    public class ArticuloCompra
    {
        public uint IdArticulo { get; set; }
        public uint IdCompra { get; set; }
        public uint IdProveedor { get; set; }
        public decimal Costo { get; set; }
        public DateTime Fecha { get; set; }
    }

    public class Compras : List<Compra>
    {
        public Compras() { }

        public Compras(int capacity) : base(capacity) { }

        public Compras(IEnumerable<Compra> list) : base(list) { }
    }

    public class DetallesCompra : List<DetalleCompra>
    {
        public DetallesCompra() { }

        public DetallesCompra(int capacity) : base(capacity) { }

        public DetallesCompra(IEnumerable<DetalleCompra> list) : base(list) { }
    }

    public class ArticulosCompra : List<ArticuloCompra>
    {
        public ArticulosCompra() { }

        public ArticulosCompra(int capacity) : base(capacity) { }

        public ArticulosCompra(IEnumerable<ArticuloCompra> list) : base(list) { }
    }
}
