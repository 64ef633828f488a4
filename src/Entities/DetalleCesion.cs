using System;
using System.Collections.Generic;

namespace Nyx.Entities
{
    public enum StatusPagoCredito
    {
        Todos = 0,
        Vigente = 1,
        Cancelado = 2
    }

    /// <summary>The lender's credit that pays a sale, opened when the lender takes it in a cession: its request, customer and balance.</summary>
    public class CesionCliente
    {
        public uint Id { get; set; }
        public uint IdVenta { get; set; }
        public string Solicitud { get; set; }
        public string NombreCliente { get; set; }
        public uint IdProspecto { get; set; }
        public decimal Saldo { get; set; }
        public StatusPagoCredito Status { get; set; }
    }

    public class CesionClientes : List<CesionCliente>
    {
        public CesionClientes() { }

        public CesionClientes(int capacity) : base(capacity) { }

        public CesionClientes(IEnumerable<CesionCliente> list) : base(list) { }
    }

    /// <summary>State of a ceded credit: a new one stands with its reserve in force.</summary>
    public enum StatusCreditoRealCesion
    {
        Todos = 0,
        ReservaVigente = 1,
        Activo = ReservaVigente
    }

    /// <summary>The lender's cession: the credits it takes, one operation each, read from its file.</summary>
    public class Cesion
    {
        public uint Id { get; set; }
        public DateTime Fecha { get; set; }
        public uint CreadoPor { get; set; }
        /// <summary>Not a column.</summary>
        public DetallesCesion Detalles { get; set; }
    }

    public class Cesiones : List<Cesion>
    {
        public Cesiones() { }

        public Cesiones(int capacity) : base(capacity) { }

        public Cesiones(IEnumerable<Cesion> list) : base(list) { }
    }

    /// <summary>A credit of a cession: the sale and customer it is found to be, and what the lender cedes and pays of it.</summary>
    public class DetalleCesion
    {
        public uint Id { get; set; }
        public uint IdCesion { get; set; }
        public uint IdVenta { get; set; }
        public uint IdCliente { get; set; }
        public string NombreCliente { get; set; }
        public string Operacion { get; set; }
        public string Factura { get; set; }
        public string Referencia { get; set; }
        public decimal Cedido { get; set; }
        public decimal IVADiferido { get; set; }
        public decimal Intereses { get; set; }
        public decimal Descuento { get; set; }
        public decimal Reserva { get; set; }
        public decimal PagoTienda { get; set; }
        public decimal Pagado { get; set; }
        public decimal PorcentajeIVACapital { get; set; }
        public Logical Comprada { get; set; }
        public Logical PrimerCredito { get; set; }
        public uint CreadoPor { get; set; }
        public DateTime FechaCompra { get; set; }
        public DateTime FechaPago { get; set; }
        public StatusCreditoRealCesion Status { get; set; }
    }

    public class DetallesCesion : List<DetalleCesion>
    {
        public DetallesCesion() { }

        public DetallesCesion(int capacity) : base(capacity) { }

        public DetallesCesion(IEnumerable<DetalleCesion> list) : base(list) { }
    }
}
