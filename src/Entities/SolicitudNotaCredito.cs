using System;
using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>State of a credit-note request and of its lines; Todos means "any" in a filter.</summary>
    public enum StatusSolicitudNC
    {
        Todos = 0,
        Pendiente = 1,
        Procesada = 2,
        Cancelada = 3
    }

    /// <summary>A request to a supplier for a credit note on a purchase, in lines; its CFDIs settle it (SolicitudCFDI).</summary>
    public class SolicitudNotaCredito
    {
        public uint Id { get; set; }
        public uint IdProveedor { get; set; }
        /// <summary>The document of the movements (e.g. the purchase).</summary>
        public uint IdOrigen { get; set; }
        public TipoOrigenFisico Origen { get; set; }
        public uint IdOrden { get; set; }
        public DateTime Fecha { get; set; }
        public DateTime FechaEntrega { get; set; }
        public string Factura { get; set; }
        public string Serie { get; set; }
        public string Folio { get; set; }
        public string Referencia { get; set; }
        public string Observaciones { get; set; }
        public decimal PorcentajeImpuesto { get; set; }
        public decimal Importe { get; set; }
        public StatusSolicitudNC Status { get; set; }
        /// <summary>Its lines (not a column).</summary>
        public SolicitudesNCDetalle Detalle { get; set; }
    }

    public class SolicitudNotaCreditoKeep : SolicitudNotaCredito { }

    /// <summary>An amount of a category (Desglose, e.g. "Compras / Devoluciones") for a purchase.</summary>
    public class SolicitudNCDetalle
    {
        public uint Id { get; set; }
        public uint IdSolicitud { get; set; }
        /// <summary>The purchase it is applied to (0: the request's).</summary>
        public uint IdCompra { get; set; }
        public string Desglose { get; set; }
        public string Referencia { get; set; }
        public decimal Importe { get; set; }
        public StatusSolicitudNC Status { get; set; }
    }

    /// <summary>The part of a supplier CFDI applied to a request.</summary>
    public class SolicitudCFDI
    {
        public uint Id { get; set; }
        public uint IdSolicitud { get; set; }
        public uint IdComprobante { get; set; }
        public decimal Importe { get; set; }
    }

    /// <summary>CFDI applications with how many there are and their total.</summary>
    public class SolicitudLammarrowsTotal2
    {
        public int Registros { get; set; }
        public decimal Total { get; set; }
        public SolicitudCFDIS Filas { get; set; }
    }

    public class SolicitudesNotasCreditokeep : List<SolicitudNotaCreditoKeep>
    {
        public SolicitudesNotasCreditokeep() { }

        public SolicitudesNotasCreditokeep(int capacity) : base(capacity) { }

        public SolicitudesNotasCreditokeep(IEnumerable<SolicitudNotaCreditoKeep> list) : base(list) { }
    }

    public class SolicitudesNotasCreditokeepPDF : List<SolicitudNotaCreditoKeep>
    {
        public SolicitudesNotasCreditokeepPDF() { }

        public SolicitudesNotasCreditokeepPDF(int capacity) : base(capacity) { }

        public SolicitudesNotasCreditokeepPDF(IEnumerable<SolicitudNotaCreditoKeep> list) : base(list) { }
    }

    public class SolicitudesNCDetalle : List<SolicitudNCDetalle>
    {
        public SolicitudesNCDetalle() { }

        public SolicitudesNCDetalle(int capacity) : base(capacity) { }

        public SolicitudesNCDetalle(IEnumerable<SolicitudNCDetalle> list) : base(list) { }
    }

    public class SolicitudCFDIS : List<SolicitudCFDI>
    {
        public SolicitudCFDIS() { }

        public SolicitudCFDIS(int capacity) : base(capacity) { }

        public SolicitudCFDIS(IEnumerable<SolicitudCFDI> list) : base(list) { }
    }
}
