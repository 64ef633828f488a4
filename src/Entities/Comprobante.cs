/*
 * Defines tax vouchers with their lines and stamp, the enums for their type, state and origin, and
 * a derived type that also carries the PDF name. Several enum members are aliases that share one
 * value, so they compare equal and any of them may name that value.
 */
using System;
using System.Collections.Generic;

namespace Nyx.Entities
{
    public enum TipoComprobante
    {
        Ninguno = 0,
        Factura = 1,
        NotaCredito = 2,
        NominaTrabajo = 3,
        TICKET = 4,
        TrasladoCosto = 5
    }

    /// <summary>Ninguno means "any" in a filter; a voucher not yet stamped is Pendiente.</summary>
    public enum StatusComprobante
    {
        Ninguno = 0,
        /// <summary>
        /// These are aliases of Ninguno, so Enum.ToString or Enum.GetName on 0 may return any of
        /// the three names. Stored or shown text must not depend on which one was written.
        /// </summary>
        NoEspecificado = Ninguno,
        NoDefinido = Ninguno,
        Timbrado = 1,
        /// <summary>
        /// TIMBRADO and Timbrado are the same value, so parsing either spelling gives the same
        /// member.
        /// </summary>
        TIMBRADO = Timbrado,
        Cancelado = 2,
        CANCELADO = Cancelado,
        Pendiente = 3
    }

    public enum OrigenComprobante
    {
        Ninguno = 0,
        NoEspecificado = Ninguno,
        NoDefinido = Ninguno,
        Sistema = 1,
        /// <summary>
        /// Ventas equals Sistema, so a voucher saved with either is the same origin.
        /// </summary>
        Ventas = Sistema,
        UltraCredito = 2,
        Distribucion = 3
    }

    public class Comprobante
    {
        public uint Id { get; set; }
        public uint IdVenta { get; set; }
        public uint IdMovimiento { get; set; }
        public uint IdRazonSocial { get; set; }
        public uint IdDireccion { get; set; }
        public TipoComprobante Tipo { get; set; }
        public OrigenComprobante Origen { get; set; }
        public string Serie { get; set; }
        public uint Folio { get; set; }
        public string RFC { get; set; }
        public DateTime Fecha { get; set; }
        public decimal Subtotal { get; set; }
        public decimal PorcentajeImpuesto { get; set; }
        public decimal Impuesto { get; set; }
        public decimal PorcentajeInteres { get; set; }
        public decimal Intereses { get; set; }
        public decimal PrimerPago { get; set; }
        public decimal Importe { get; set; }
        public string Observaciones { get; set; }
        public string NombreXML { get; set; }
        public StatusComprobante Status { get; set; }
        public uint CreadoPor { get; set; }
        public uint ModificadoPor { get; set; }
        /// <summary>
        /// Direccion, Conceptos and Timbre stay null until loaded, while IdDireccion holds the
        /// address id even when Direccion is null.
        /// </summary>
        public Lugar Direccion { get; set; }
        public Conceptos Conceptos { get; set; }
        public Timbre Timbre { get; set; }
    }

    /// <summary>A voucher as the CFDI service issues it: with its stamp and the name of its PDF (empty until issued).</summary>
    public class EmisionComprobante : Comprobante
    {
        public string NombrePDF { get; set; }
    }

    /// <summary>A line of a voucher (IdArticulo 0: not an article).</summary>
    public class Concepto
    {
        public uint Id { get; set; }
        public uint IdComprobante { get; set; }
        public uint IdArticulo { get; set; }
        public string Descripcion { get; set; }
        /// <summary>
        /// Decimal rather than uint, so a line may carry a fractional quantity.
        /// </summary>
        public decimal Cantidad { get; set; }
        public decimal Precio { get; set; }
        public decimal Importe { get; set; }
    }

    public class Conceptos : List<Concepto>
    {
        public Conceptos() { }

        public Conceptos(int capacity) : base(capacity) { }

        public Conceptos(IEnumerable<Concepto> list) : base(list) { }
    }

    public class Comprobantes : List<Comprobante>
    {
        public Comprobantes() { }

        public Comprobantes(int capacity) : base(capacity) { }

        public Comprobantes(IEnumerable<Comprobante> list) : base(list) { }
    }

    public class Timbre
    {
        public uint Id { get; set; }
        public uint IdComprobante { get; set; }
        /// <summary>
        /// Kept as a string, with no format check on this type.
        /// </summary>
        public string UUID { get; set; }
        public DateTime Fecha { get; set; }
        public Status Status { get; set; }
        public uint CanceladoPor { get; set; }
    }
}
