using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary
{
    /// <summary>Distribution; this part holds the transport orders that carry a document, as sales read them.</summary>
    public static partial class BMDistribucion
    {
        public static OrdenesTransporte ObtenerOrdenesTransportePorOrigen(TipoOrigenEntrega origen, uint idOrigen)
        {
            return new OrdenesTransporte(Db.Query<OrdenTransporte>("SELECT * FROM OrdenTransporte WHERE Origen = @origen AND IdOrigen = @idOrigen AND Status = @Activo ORDER BY Id",
                new { origen, idOrigen, Status.Activo }));
        }

        /// <summary>What the standing transport orders carry of the document.</summary>
        public static EntregasOrden ObtenerEntregasConOrdenTransporte(TipoOrigenEntrega origen, uint idOrigen)
        {
            return new EntregasOrden(Db.Query<EntregaOrden>("SELECT e.* FROM EntregaOrden e JOIN OrdenTransporte o ON o.Id = e.IdOrdenTransporte WHERE e.Origen = @origen "
                + "AND e.IdOrigen = @idOrigen AND e.Status = @Activo AND o.Status = @Activo ORDER BY e.Id", new { origen, idOrigen, Status.Activo }));
        }
    }
}
