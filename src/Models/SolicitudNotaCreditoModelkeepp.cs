/*
 * Holds a SolicitudNotaCreditoKeep entity with the date, folio and paging filters of
 * SolicitudNotaCreditoModel, plus many loose values: strings, decimals, single uints and uint
 * arrays of solicitud and comprobante ids. Status here is a string rather than the Entities.Status
 * type used by other models, and nothing in the type relates the fields to each other.
 */
using System;

namespace Nyx.Models
{
    public class SolicitudNotaCreditoModelkeepp
    {
        public Entities.SolicitudNotaCreditoKeep Solicitud { get; set; }
        public DateTime FechaInicial { get; set; }

        public string factura { get; set; }
        public string Serie { get; set; }
        public string saldoaenviardeCFDIIGUALACEROo { get; set; }
        public decimal saldoenviarcfdi { get; set; }
        public string Folio { get; set; }
        public string idsollll { get; set; }
        /// <summary>
        /// IdCcomprobantess, Id, IdSolicitud, IdSolicitudd and IdComprobantee are separate uint
        /// arrays, each null until assigned.
        /// </summary>
        public uint[] IdCcomprobantess { get; set; }
        public uint[] Id { get; set; }
        public uint IdSolicitudCFDI { get; set; }
        public uint IdComprobante { get; set; }
        public uint llenarId { get; set; }
        public uint[] IdSolicitud { get; set; }
        public decimal montodeotrosidscfdi { get; set; }
        public decimal montoaenviardecfdi { get; set; }
        public decimal montoasolventar { get; set; }
        public uint cfdiultimoIDIDIDint { get; set; }
        public uint[] IdSolicitudd { get; set; }
        public uint[] IdComprobantee { get; set; }

        public uint idcfdifijo { get; set; }

        public decimal saldonocero { get; set; }
        public decimal saldosicero { get; set; }
        public string enviarestatus { get; set; }
        /// <summary>
        /// traertodinfoi is an array of System.Array, so each element may be an array of any
        /// element type and must be cast before typed use.
        /// </summary>
        public Array[] traertodinfoi { get; set; }

        public string Status { get; set; }
        public DateTime FechaFinal { get; set; }
        public DateTime FechaEntregaInicial { get; set; }
        public DateTime FechaEntregaFinal { get; set; }
        public uint FolioInicial { get; set; }
        public uint FolioFinal { get; set; }
        public uint Pagina { get; set; }
        public uint Registros { get; set; }
    }
}
