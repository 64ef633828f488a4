/*
 * Collects search criteria for cheques: payment and bank ids, a date range, a Status and unsigned
 * paging values; an unset date stays at DateTime.MinValue.
 */
using System;
namespace Nyx.Models
{
    public class BuscarChequesModel
    {
        public uint IdPago { get; set; }
        public uint IdBanco { get; set; }
        public DateTime FechaInicial { get; set; }
        public DateTime FechaFinal { get; set; }
        public Entities.Status Status { get; set; }
        public uint Pagina { get; set; }
        public uint Registros { get; set; }
    }
}
