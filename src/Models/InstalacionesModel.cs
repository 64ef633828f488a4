/*
 * A plain property bag with no logic: nothing here checks that FechaInicial precedes FechaFinal or
 * that Registros is above zero.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    /// <summary>Search filter for installations, with paging.</summary>
    public class InstalacionesModel
    {
        public System.DateTime FechaInicial { get; set; }
        public System.DateTime FechaFinal { get; set; }
        public uint IdProveedor { get; set; }
        public Status Status { get; set; }
        public uint Pagina { get; set; }
        public uint Registros { get; set; }
    }
}
