using System;
using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>Todos means "any" in a filter.</summary>
    public enum TipoComprobanteProveedor
    {
        Todos = 0,
        Ingreso = 1,
        Factura = Ingreso,
        Egreso = 2,
        NotaCredito = Egreso
    }

    /// <summary>A supplier's CFDI: its purchase or expense (0: free) and Saldo, what is not applied to requests.</summary>
    public class ComprobanteProveedor
    {
        public uint Id { get; set; }
        public uint IdCompra { get; set; }
        public uint IdGasto { get; set; }
        public uint IdProveedor { get; set; }
        public string Emisor { get; set; }
        public DateTime Fecha { get; set; }
        public string Serie { get; set; }
        public string Folio { get; set; }
        public string UUID { get; set; }
        /// <summary>The UUID of the CFDI it relates to.</summary>
        public string Relacionado { get; set; }
        public string Moneda { get; set; }
        public string Version { get; set; }
        public decimal Total { get; set; }
        public decimal Saldo { get; set; }
        public TipoComprobanteProveedor Tipo { get; set; }
        public Status Status { get; set; }
    }

    /// <summary>A CFDI with the credit-note requests it is applied to (not a column).</summary>
    public class ComprobanteProveedorCopySol : ComprobanteProveedor
    {
        public SolicitudCFDIS Solicitudes { get; set; }
    }

    public class ComprobanteProveedorCopySol2 : ComprobanteProveedorCopySol { }

    public class ComprobantesProveedor : List<ComprobanteProveedor>
    {
        public ComprobantesProveedor() { }

        public ComprobantesProveedor(int capacity) : base(capacity) { }

        public ComprobantesProveedor(IEnumerable<ComprobanteProveedor> list) : base(list) { }
    }

    public class ComprobantesProveedorC : List<ComprobanteProveedor>
    {
        public ComprobantesProveedorC() { }

        public ComprobantesProveedorC(int capacity) : base(capacity) { }

        public ComprobantesProveedorC(IEnumerable<ComprobanteProveedor> list) : base(list) { }
    }
}
