/*
 * Search criteria for supplier payments: a PagoProveedor entity, three date ranges and a folio
 * range. Unlike most models here it has no paging values, and any unset date stays at
 * DateTime.MinValue.
 */
using System;
namespace Nyx.Models
{
    public class PagosProveedoresModel
    {
        public Entities.PagoProveedor Pago { get; set; }
        public DateTime FechaInicial { get; set; }
        public DateTime FechaFinal { get; set; }
        public DateTime FechaInicialTODOS { get; set; }
        public DateTime FechaFinalTODOS { get; set; }
        public DateTime FechaInicialTODOSMES { get; set; }
        public DateTime FechaFinalTODOSMES { get; set; }
        public uint FolioInicial { get; set; }
        public uint FolioFinal { get; set; }
    }
}
