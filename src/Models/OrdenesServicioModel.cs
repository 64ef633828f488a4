/*
 * A property bag of search criteria (a date range, an origin, three ids and a status) plus Pagina
 * and Registros for paging, with no logic or checks of its own.
 */
using System;
using Nyx.Entities;

namespace Nyx.Models
{
    public class OrdenesServicioModel
    {
        public DateTime FechaInicial { get; set; }
        public DateTime FechaFinal { get; set; }
        public OrigenServicio Origen { get; set; }
        public uint IdSucursal { get; set; }
        public uint IdAlmacen { get; set; }
        public uint IdTaller { get; set; }
        public StatusOrdenServicio Status { get; set; }
        public uint Pagina { get; set; }
        public uint Registros { get; set; }
    }
}
