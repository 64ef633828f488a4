/*
 * Reads, for one sale or transfer document (given by origen and idOrigen), the transport orders
 * that carry it and the order lines that do so. Cancelled orders and inactive lines are left out,
 * and the rows are wrapped in their collection types.
 */
using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary
{
    /// <summary>Distribution; this part holds the transport orders that carry a document, as sales read them.</summary>
    public static partial class BMDistribucion
    {
        public static OrdenesTransporte ObtenerOrdenesTransportePorOrigen(TipoOrigenEntrega origen, uint idOrigen)
        {
            // EXISTS is used instead of a join so that an order carrying several lines of the
            // document still appears once. The anonymous member Status.Activo supplies the @Activo
            // parameter.
            return new OrdenesTransporte(Db.Query<OrdenTransporte>("SELECT o.* FROM OrdenTransporte o WHERE o.Status <> @cancelada AND EXISTS (SELECT 1 FROM EntregaOrden e "
                + "WHERE e.IdOrdenTransporte = o.Id AND e.Origen = @origen AND e.IdOrigen = @idOrigen AND e.Status = @Activo) ORDER BY o.Id",
                new { origen, idOrigen, Status.Activo, cancelada = StatusOrdenTransporte.Cancelada }));
        }

        /// <summary>What the standing transport orders carry of the document.</summary>
        public static EntregasOrden ObtenerEntregasConOrdenTransporte(TipoOrigenEntrega origen, uint idOrigen)
        {
            return new EntregasOrden(Db.Query<EntregaOrden>("SELECT e.* FROM EntregaOrden e JOIN OrdenTransporte o ON o.Id = e.IdOrdenTransporte WHERE e.Origen = @origen "
                + "AND e.IdOrigen = @idOrigen AND e.Status = @Activo AND o.Status <> @cancelada ORDER BY e.Id", new { origen, idOrigen, Status.Activo, cancelada = StatusOrdenTransporte.Cancelada }));
        }
    }
}
