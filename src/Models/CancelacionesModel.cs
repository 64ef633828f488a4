/*
 * Search filter for cancellations: a sale id, a date range, a cancellation status, and the Pagina
 * and Registros paging values.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    public class CancelacionesModel
    {
        public uint IdVenta { get; set; }
        public System.DateTime FechaInicial { get; set; }
        public System.DateTime FechaFinal { get; set; }
        public StatusCancelacion Status { get; set; }
        public uint Pagina { get; set; }
        public uint Registros { get; set; }
    }
}
