/*
 * Purchase order search criteria: an OrdenCompra and a DetalleOrdenCompra entity, order and
 * delivery date ranges, a folio range and paging values. Every id and count is uint, and an unset
 * date stays at DateTime.MinValue.
 */
using System;
namespace Nyx.Models
{
    public class OrdenCompraModel
    {
        public Entities.OrdenCompra Orden { get; set; }
        public Entities.DetalleOrdenCompra Detalle { get; set; }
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
