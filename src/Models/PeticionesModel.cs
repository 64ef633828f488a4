using Nyx.Entities;

namespace Nyx.Models
{
    /// <summary>Search filter for stock requests, by request and required dates, branch and status, with paging.</summary>
    public class PeticionesModel
    {
        public System.DateTime FechaSolicitudInicial { get; set; }
        public System.DateTime FechaSolicitudFinal { get; set; }
        public System.DateTime FechaRequeridaInicial { get; set; }
        public System.DateTime FechaRequeridaFinal { get; set; }
        public uint IdSucursal { get; set; }
        public StatusPeticion Status { get; set; }
        public uint Pagina { get; set; }
        public uint Registros { get; set; }
    }
}
