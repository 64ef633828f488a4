/*
 * Repeats every field of CompraModel (purchase, detail, payment status, folio range, four date
 * ranges, paging) and adds cheque fields for folio, date and account, each declared in two
 * spellings, a second payment status and a further FechaIni/FechaFin range. No field is derived
 * from another.
 */
using System;
namespace Nyx.Models
{
    public class ChequesProveedorPresentarModel
    {
        public Entities.Compra Compra { get; set; }
        /// <summary>
        /// folio and Folio are distinct C# properties that differ only in case, so each holds its
        /// own value; the same holds for fecha/Fecha and cuenta/Cuenta.
        /// </summary>
        public string folio { get; set; }
        public string Folio { get; set; }

        public DateTime fecha { get; set; }
        public DateTime Fecha { get; set; }

        public string cuenta { get; set; }
        public string Cuenta { get; set; }
        public Entities.DetalleCompra Detalle { get; set; }
        public Entities.StatusPagoProveedor StatusPagos { get; set; }
        /// <summary>
        /// status has the same type as StatusPagos but is a separate property with its own value.
        /// </summary>
        public Entities.StatusPagoProveedor status { get; set; }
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
        public DateTime FechaIni { get; set; }
        public DateTime FechaFin { get; set; }
    }
}
