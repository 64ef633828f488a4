using System.Data;
using Dapper;
using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary.Data
{
    public static class DAPagos
    {
        /// <summary>The lender instalment that collection payment idPago pays, or null; cn, when given, is used.</summary>
        public static PagoCredito ObtenerCreditoPorCobranza(uint idPago, IDbConnection cn)
        {
            return Db.Con(cn, c => c.QueryFirstOrDefault<PagoCredito>("SELECT c.* FROM PagoCredito c JOIN Pago p ON p.IdPagoCredito = c.Id WHERE p.Id = @idPago", new { idPago }));
        }
    }
}
