/*
 * A property bag of transport-order criteria: three ids, a mileage range and separate ranges for
 * departure and return dates, plus Pagina and Registros; nothing here enforces the
 * zero-or-MinValue convention for criteria left unused.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    /// <summary>Search filter for transport orders (0 / MinValue: any), with paging.</summary>
    public class OrdenesTransporteModel
    {
        public uint IdSucursal { get; set; }
        public uint IdVehiculo { get; set; }
        public uint IdChofer { get; set; }
        public uint KmInicial { get; set; }
        public uint KmFinal { get; set; }
        public System.DateTime FechaSalidaInicial { get; set; }
        public System.DateTime FechaSalidaFinal { get; set; }
        public System.DateTime FechaRetornoInicial { get; set; }
        public System.DateTime FechaRetornoFinal { get; set; }
        public StatusOrdenTransporte Status { get; set; }
        public uint Pagina { get; set; }
        public uint Registros { get; set; }
    }
}
