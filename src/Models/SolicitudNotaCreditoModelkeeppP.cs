/*
 * Like SolicitudNotaCreditoModelkeepp but built around a SolicitudCFDI entity: it keeps the date,
 * folio, paging and string Status fields and adds supplier ids in both uint and string form.
 */
using System;

namespace Nyx.Models
{
    public class SolicitudNotaCreditoModelkeeppP
    {
        public Entities.SolicitudCFDI Solicitud { get; set; }
        public DateTime FechaInicial { get; set; }

        public string factura { get; set; }
        public string Serie { get; set; }
        public string Folio { get; set; }
        public string enviaridocmprobante  { get; set; }
        /// <summary>
        /// recibirckomprobante and recibircoomprobante are two distinct uint properties, as
        /// enviaridocmprobante and enviaridocmprobantew are two distinct strings.
        /// </summary>
        public uint recibirckomprobante { get; set; }
        public string idsollll { get; set; }
        /// <summary>
        /// IdProveedorrecibir is a uint while idProveedor and IdProveedors are strings; none is
        /// derived from another.
        /// </summary>
        public uint IdProveedorrecibir { get; set; }
        public string idProveedor { get; set; }
        public string enviaridocmprobantew { get; set; } 
        public uint recibircoomprobante { get; set; }
        public uint[] IdCcomprobantess { get; set; }
        public uint[] Id { get; set; }
        public string IdProveedors { get; set; }
        public uint IdSolicitudCFDI { get; set; }
        public uint IdComprobante { get; set; }
        public uint[] IdSolicitud { get; set; }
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
