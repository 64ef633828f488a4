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

    /// <summary>The lender's credit that pays a sale: its balance.</summary>
    public class CesionCliente
    {
        public uint Id { get; set; }
        public uint IdVenta { get; set; }
        public decimal Saldo { get; set; }
        public StatusPagoCredito Status { get; set; }
    }

    /// <summary>State of a ceded credit (the lender-credit module extends it).</summary>
    public enum StatusCreditoRealCesion
    {
        Todos = 0,
        ReservaVigente = 1
    }

    public class DetalleCesion
    {
        public uint Id { get; set; }
        public uint IdVenta { get; set; }
        public uint IdCliente { get; set; }
        public string NombreCliente { get; set; }
        public string Operacion { get; set; }
        /// <summary>A credit of a lender's cession file (not columns).</summary>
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
