using Nyx.Entities;

namespace Nyx.Models
{
    /// <summary>Search filter for installations: dated between the dates, of the installer and status (0 / MinValue / Todos: any), with paging.</summary>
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
