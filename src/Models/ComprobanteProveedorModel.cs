/*
 * Search criteria for supplier comprobantes: one ComprobanteProveedor entity, a date range, a
 * folio range and unsigned paging values; unset dates stay DateTime.MinValue.
 */
using System;
namespace Nyx.Models
{
    public class ComprobanteProveedorModel
    {
        public Entities.ComprobanteProveedor Comprobante { get; set; }
        public DateTime FechaInicial { get; set; }
        public DateTime FechaFinal { get; set; }
        public uint FolioInicial { get; set; }
        public uint FolioFinal { get; set; }
        public uint Pagina { get; set; }
        public uint Registros { get; set; }
    }
}
