/*
 * Carries purchase search criteria: a Compra and a DetalleCompra entity, a payment status, a folio
 * range, four date ranges and paging values. Folio and page values are uint, so none can be
 * negative; an unset DateTime stays at DateTime.MinValue and an unset entity stays null.
 */
using System;
namespace Nyx.Models
{
    public class CompraModel
    {
        public Entities.Compra Compra { get; set; }
        public Entities.DetalleCompra Detalle { get; set; }
        public Entities.StatusPagoProveedor StatusPagos { get; set; }
        public uint FolioInicial { get; set; }
        public uint FolioFinal { get; set; }
        public DateTime FechaInicial { get; set; }
        public DateTime FechaFinal { get; set; }
        public DateTime FechaInicialTODOS { get; set; }
        public DateTime FechaFinalTODOS { get; set; }
        public DateTime FechaFacturaInicial { get; set; }
        public DateTime FechaFacturaFinal { get; set; }
        public DateTime FechaEntregaInicial { get; set; }
        public DateTime FechaEntregaFinal { get; set; }
        public uint Pagina { get; set; }
        public uint Registros { get; set; }
    }
}
