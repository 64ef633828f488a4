/*
 * Gives one flat row type for the purchasing reports, with purchase, invoice, payment and
 * credit-note request fields side by side. Five List<GenPdf2> subclasses share that row type, so
 * each report has its own collection name while every row carries the same columns. The dates are
 * non-nullable DateTime, so a missing date reads as DateTime.MinValue, and each decimal reads as 0
 * when unset. A row with no credit-note request therefore still has all its request fields, left
 * at their defaults.
 */
using System;
using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>A row of the purchasing reports: a purchase, a payment and its credit-note request.</summary>
    public class GenPdf2
    {
        /// <summary>
        /// Signed int, while Id below is uint; code comparing the two must convert one of them.
        /// </summary>
        public int IdCompras { get; set; }
        public string FacturaPdf { get; set; }
        public DateTime FechaEntrega { get; set; }
        public DateTime FechaFactura { get; set; }
        public DateTime FechaProgramada { get; set; }
        public DateTime vencimiento { get; set; }
        public DateTime FechaDePago { get; set; }
        /// <summary>
        /// Reads as MinValue when the row has no credit-note request.
        /// </summary>
        public DateTime FechanotaCredito { get; set; }
        public decimal ImporteCompra { get; set; }
        public decimal SaldoActualDes { get; set; }
        public decimal Importeproveedordesglose { get; set; }
        public decimal Pago { get; set; }
        /// <summary>
        /// Stored as its own column beside Pago; nothing here derives one from the other.
        /// </summary>
        public decimal SumImporPagos { get; set; }
        public decimal Bonificacion { get; set; }
        public decimal Devolucion { get; set; }
        public decimal ImporteFullSolicitudNc { get; set; }
        public string Nombre { get; set; }
        public string Emails { get; set; }
        public string MetodoPago { get; set; }
        public string MetodoPagoDes { get; set; }
        public string NombreBanco { get; set; }
        public string Referenciapdf { get; set; }
        public string ReferenciaDesglose { get; set; }
        public string Tipodesglose { get; set; }
        public string ObservacionesTrue { get; set; }
        public string Observacionessolicitud { get; set; }
        /// <summary>
        /// Free text, not an enum, so any comparison on it must match the stored string exactly.
        /// </summary>
        public string EstatusSoli { get; set; }
        /// <summary>The credit-note request and its line (0: none).</summary>
        public int IdSolicitudN { get; set; }
        public uint Id { get; set; }
        public int IdSSol { get; set; }
    }

    public class GenPdf2s : List<GenPdf2>
    {
        public GenPdf2s() { }

        public GenPdf2s(int capacity) : base(capacity) { }

        public GenPdf2s(IEnumerable<GenPdf2> list) : base(list) { }
    }

    /// <summary>
    /// Same element type as GenPdf2s; the two collections differ only by name, so a list of one can
    /// be copied into the other through the IEnumerable constructor.
    /// </summary>
    public class AntesGenPdf2s : List<GenPdf2>
    {
        public AntesGenPdf2s() { }

        public AntesGenPdf2s(int capacity) : base(capacity) { }

        public AntesGenPdf2s(IEnumerable<GenPdf2> list) : base(list) { }
    }

    public class GenPdf2reporteVfVps : List<GenPdf2>
    {
        public GenPdf2reporteVfVps() { }

        public GenPdf2reporteVfVps(int capacity) : base(capacity) { }

        public GenPdf2reporteVfVps(IEnumerable<GenPdf2> list) : base(list) { }
    }

    public class ReporteGasTs : List<GenPdf2>
    {
        public ReporteGasTs() { }

        public ReporteGasTs(int capacity) : base(capacity) { }

        public ReporteGasTs(IEnumerable<GenPdf2> list) : base(list) { }
    }

    public class ReporteGasTTs : List<GenPdf2>
    {
        public ReporteGasTTs() { }

        public ReporteGasTTs(int capacity) : base(capacity) { }

        public ReporteGasTTs(IEnumerable<GenPdf2> list) : base(list) { }
    }
}
