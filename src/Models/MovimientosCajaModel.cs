/*
 * Filters caja movements by branch and caja id, a date range and a StatusCaja, with unsigned
 * paging values; unset dates stay DateTime.MinValue.
 */
using System;
namespace Nyx.Models
{
    public class MovimientosCajaModel
    {
        public uint IdSucursal { get; set; }
        public uint IdCaja { get; set; }
        public DateTime FechaInicial { get; set; }
        public DateTime FechaFinal { get; set; }
        public Entities.StatusCaja Status { get; set; }
        public uint Pagina { get; set; }
        public uint Registros { get; set; }
    }
}
