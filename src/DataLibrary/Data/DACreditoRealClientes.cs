using System.Data;
using Dapper;
using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary.Data
{
    public static class DACreditoRealClientes
    {
        /// <summary>The lender's latest credit of sale idVenta (its request), or null; cn, when given, is used.</summary>
        public static CesionCliente ObtenerPorVenta(uint idVenta, IDbConnection cn)
        {
            return Db.Con(cn, c => c.QueryFirstOrDefault<CesionCliente>("SELECT * FROM CesionCliente WHERE IdVenta = @idVenta ORDER BY Id DESC", new { idVenta }));
        }
    }
}
