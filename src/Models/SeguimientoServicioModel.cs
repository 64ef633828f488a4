/*
 * Holds an order id, a date range and paging values, with no logic of its own.
 */
using System;

namespace Nyx.Models
{
    public class SeguimientoServicioModel
    {
        public uint IdOrden { get; set; }
        public DateTime FechaInicial { get; set; }
        public DateTime FechaFinal { get; set; }
        public uint Pagina { get; set; }
        public uint Registros { get; set; }
    }
}
