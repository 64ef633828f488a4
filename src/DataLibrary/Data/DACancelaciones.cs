using System.Data;
using Dapper;
using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary.Data
{
    public static class DACancelaciones
    {
        /// <summary>Keeps on the cancellation what the tax service said (mensaje); cn and tx, when given, are used.</summary>
        public static bool Guardarestatussat(Cancelacion registro, IDbConnection cn, IDbTransaction tx)
        {
            return Db.Con(cn, c => c.Execute("UPDATE Cancelacion SET mensaje = @mensaje WHERE Id = @Id", registro, tx) > 0);
        }
    }
}
