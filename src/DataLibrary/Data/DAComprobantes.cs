using System.Data;
using Dapper;
using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary.Data
{
    /// <summary>The vouchers' stamps; cn and tx, when given, are the connection and transaction to run in.</summary>
    public static class DAComprobantes
    {
        public static Timbre ObtenerTimbre(uint idComprobante, IDbConnection cn)
        {
            using (var propia = cn == null ? Db.Open() : null)
                return (cn ?? propia).QueryFirstOrDefault<Timbre>("SELECT * FROM Timbre WHERE IdComprobante = @idComprobante", new { idComprobante });
        }

        /// <summary>Marks the voucher and its stamp cancelled by employee idEmpleado.</summary>
        public static bool CancelarTimbre(uint idComprobante, uint idEmpleado, IDbConnection cn, IDbTransaction tx)
        {
            using (var propia = cn == null ? Db.Open() : null)
                return (cn ?? propia).Execute("UPDATE Timbre SET Status = @Cancelado, CanceladoPor = @idEmpleado WHERE IdComprobante = @idComprobante; "
                    + "UPDATE Comprobante SET Status = @anulado WHERE Id = @idComprobante", new { idComprobante, idEmpleado, Status.Cancelado,
                    anulado = StatusComprobante.Cancelado }, tx) > 0;
        }
    }
}
