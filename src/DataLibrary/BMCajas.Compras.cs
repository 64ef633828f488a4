using System.Data;
using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary
{
    /// <summary>The cash desk (its module holds the rest): payment methods, the cheques issued to suppliers and the
    /// cancelled supplier CFDIs.</summary>
    public static partial class BMCajas
    {
        public static MetodosPago ObtenerMetodosPago(Status status, uint pagina, uint registros)
        {
            return new MetodosPago(Db.Query<MetodoPago>("SELECT * FROM MetodoPago WHERE @status = 0 OR Status = @status ORDER BY Nombre, Id", new { status }, pagina, registros));
        }

        /// <summary>The cancelled supplier CFDIs, whose state at the tax service is to be consulted as a batch.</summary>
        public static ComprobantesProveedor Obtenercanceladosracimo()
        {
            return new ComprobantesProveedor(Db.Query<ComprobanteProveedor>("SELECT * FROM ComprobanteProveedor WHERE Status = @cancelado ORDER BY Id", new { cancelado = Status.Cancelado }));
        }

        /// <summary>Issues a cheque to a supplier within the caller's transaction.</summary>
        public static bool EmitirChequeProveedor(ChequeProveedor cheque, IDbConnection cn, IDbTransaction tx)
        {
            return Db.Save(cheque, "ChequeProveedor", cn, tx);
        }
    }
}
