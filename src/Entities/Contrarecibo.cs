using System;
using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>The lender a counter-receipt is for; Todos means "any" in a filter.</summary>
    public enum TipoContrarecibo
    {
        Todos = 0,
        ContrarecibosReals = 1,
        ContrarecibosLogra = 2
    }

    /// <summary>A counter-receipt: the lender-credit payments collected, handed to the lender together.</summary>
    public class Contrarecibo
    {
        public uint Id { get; set; }
        public TipoContrarecibo Tipo { get; set; }
        public DateTime Fecha { get; set; }
        public decimal Importe { get; set; }
        public uint CreadoPor { get; set; }
        public Status Status { get; set; }
        /// <summary>The payments a new counter-receipt takes (not a column; none: every one without a counter-receipt).</summary>
        public Pagos Pagos { get; set; }
    }

    public class Contrarecibos : List<Contrarecibo>
    {
        public Contrarecibos() { }

        public Contrarecibos(int capacity) : base(capacity) { }

        public Contrarecibos(IEnumerable<Contrarecibo> list) : base(list) { }
    }

    /// <summary>An order of a new lender credit for a customer, by its request number.</summary>
    public class Ordennuevocredito
    {
        public uint Id { get; set; }
        public string Solicitud { get; set; }
        public uint IdCliente { get; set; }
        public uint IdVenta { get; set; }
        public decimal Importe { get; set; }
        public DateTime Fecha { get; set; }
        public Status Status { get; set; }
    }

    /// <summary>Kind of a lender instalment as its file spells it.</summary>
    public enum TipoPagoCredito
    {
        Ninguno = 0,
        Parcialidad = 1,
        Liquidacion = 2,
        Cancelado = 3,
        Cancelacion = Cancelado
    }

    public static class TipoPagoCreditoHelper
    {
        public static TipoPagoCredito FromString(string s)
        {
            TipoPagoCredito t;
            return Enum.TryParse((s ?? "").Trim(), true, out t) ? t : TipoPagoCredito.Ninguno;
        }

        public static string ToString(TipoPagoCredito t)
        {
            return t.ToString().ToUpperInvariant();
        }
    }

    /// <summary>An instalment of a lender's credit (Serie-Folio: its invoice) and the collection paid on it.</summary>
    public class PagoCredito
    {
        public uint Id { get; set; }
        public uint IdComprobante { get; set; }
        public string Referencia { get; set; }
        public string ReferenciaCredito { get; set; }
        public string Serie { get; set; }
        public uint Folio { get; set; }
        public DateTime FechaVencimiento { get; set; }
        public decimal Parcialidad { get; set; }
        public TipoPagoCredito TipoCredito { get; set; }
        public uint FolioPago { get; set; }
        public DateTime? FechaPago { get; set; }
        public decimal Monto { get; set; }
        public string Observaciones { get; set; }
        public StatusPagoCredito Status { get; set; }
        public Comprobante Comprobante { get; set; }
    }

    public class PagosCreditos : List<PagoCredito>
    {
        public PagosCreditos() { }

        public PagosCreditos(int capacity) : base(capacity) { }

        public PagosCreditos(IEnumerable<PagoCredito> list) : base(list) { }
    }

    /// <summary>Instalments checked against the invoices: those found and those whose invoice is not.</summary>
    public class InfoPagoCredito
    {
        public PagosCreditos Validos { get; set; }
        public PagosCreditos Invalidos { get; set; }
        public decimal Importe { get; set; }
    }
}
