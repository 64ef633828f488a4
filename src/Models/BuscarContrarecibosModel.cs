/*
 * Carries filters for a contrarecibo search: a date range, a TipoContrarecibo, a Status and
 * unsigned paging values; an unset date remains DateTime.MinValue.
 */
using System;
namespace Nyx.Models
{
    public class BuscarContrarecibosModel
    {
        public DateTime FechaInicial { get; set; }
        public DateTime FechaFinal { get; set; }
        public Entities.TipoContrarecibo Tipo { get; set; }
        public Entities.Status Status { get; set; }
        public uint Pagina { get; set; }
        public uint Registros { get; set; }
    }
}
