/*
 * Credit note request search criteria: a SolicitudNotaCredito entity, request and delivery date
 * ranges, a folio range and paging values, laid out like OrdenCompraModel's filters. Unset dates
 * stay DateTime.MinValue.
 */
using System;
namespace Nyx.Models
{
    public class SolicitudNotaCreditoModel
    {
        public Entities.SolicitudNotaCredito Solicitud { get; set; }
        public DateTime FechaInicial { get; set; }
        public DateTime FechaFinal { get; set; }
        public DateTime FechaEntregaInicial { get; set; }
        public DateTime FechaEntregaFinal { get; set; }
        public uint FolioInicial { get; set; }
        public uint FolioFinal { get; set; }
        public uint Pagina { get; set; }
        public uint Registros { get; set; }
    }
}
