using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary
{
    /// <summary>Cash desk; this part holds what lender credits read of it: a sale's instalments.</summary>
    public static partial class BMCajas
    {
        /// <summary>The lender's instalments of the sale's invoices.</summary>
        public static PagosCreditos ObtenerCreditosPorVenta(uint idVenta)
        {
            return new PagosCreditos(Db.Query<PagoCredito>("SELECT pc.* FROM PagoCredito pc JOIN Comprobante c ON c.Id = pc.IdComprobante WHERE c.IdVenta = @idVenta "
                + "ORDER BY pc.FechaVencimiento, pc.Id", new { idVenta }));
        }
    }
}
