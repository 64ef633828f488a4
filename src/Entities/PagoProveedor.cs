using System;
using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>Whether a payment may be paid (paying keeps it); Todos means "any" in a filter.</summary>
    public enum StatusPagoProveedor
    {
        Todos = 0,
        Pendiente = 1,
        Autorizado = 2,
        Cancelado = 3
    }

    /// <summary>Kind of supplier payment; Todos means "any" in a filter.</summary>
    public enum TipoPagoProveedor
    {
        Todos = 0,
        Parcialidad = 1,
        NotaCredito = 2
    }

    /// <summary>A payment owed to a supplier for a purchase; paid when it has a method (and FechaPago).</summary>
    public class PagoProveedor
    {
        public uint Id { get; set; }
        public uint IdCompra { get; set; }
        public uint IdProveedor { get; set; }
        public decimal Importe { get; set; }
        public DateTime FechaProgramada { get; set; }
        public DateTime FechaPago { get; set; }
        public DateTime FechaCancelacion { get; set; }
        public uint IdMetodoPago { get; set; }
        public uint IdCheque { get; set; }
        public uint IdNota { get; set; }
        /// <summary>The credit-note request and line whose processing applied it (0: none).</summary>
        public uint IdSolicitud { get; set; }
        public uint IdDetalleSolicitud { get; set; }
        public int Prioridad { get; set; }
        public string Observaciones { get; set; }
        public TipoPagoProveedor Tipo { get; set; }
        public StatusPagoProveedor Status { get; set; }
    }

    /// <summary>A cheque issued to a supplier; its status is that of the payments it pays.</summary>
    public class ChequeProveedor
    {
        public uint Id { get; set; }
        public uint IdProveedor { get; set; }
        public string Folio { get; set; }
        public string Cuenta { get; set; }
        public string Banco { get; set; }
        public DateTime Fecha { get; set; }
        public decimal Importe { get; set; }
        public StatusPagoProveedor Status { get; set; }
    }

    public class PagosProveedor : List<PagoProveedor>
    {
        public PagosProveedor() { }

        public PagosProveedor(int capacity) : base(capacity) { }

        public PagosProveedor(IEnumerable<PagoProveedor> list) : base(list) { }
    }

    public class PagosPrioridad : List<PagoProveedor>
    {
        public PagosPrioridad() { }

        public PagosPrioridad(int capacity) : base(capacity) { }

        public PagosPrioridad(IEnumerable<PagoProveedor> list) : base(list) { }
    }

    public class ChequeProveedorPresentt : List<ChequeProveedor>
    {
        public ChequeProveedorPresentt() { }

        public ChequeProveedorPresentt(int capacity) : base(capacity) { }

        public ChequeProveedorPresentt(IEnumerable<ChequeProveedor> list) : base(list) { }
    }
}
