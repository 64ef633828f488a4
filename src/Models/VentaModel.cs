/*
 * Search filter for sales: a folio range, a Logical ConSaldo flag, Venta and DetalleVenta
 * criteria, a date range, a group id, and Pagina and Registros paging.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    public class VentaModel
    {
        public uint FolioInicial  { get; set; }
        public uint FolioFinal {get;set;}
        public Entities.Logical ConSaldo { get; set; }
        public Entities.Venta Venta { get; set; }
        public Entities.DetalleVenta Detalle { get; set; }
        public System.DateTime FechaInicial { get; set; }
        public System.DateTime FechaFinal { get; set; }
        public uint IdGrupo { get; set; }
        public uint Pagina { get; set; }
        public uint Registros { get; set; }
    }
}
