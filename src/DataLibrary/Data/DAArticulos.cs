using System.Data;
using Dapper;
using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary.Data
{
    public static class DAArticulos
    {
        /// <summary>The articles priced in region idRegion, by the status of their prices (0: any); cn, when given, is used.</summary>
        public static Articulos ObtenerPorRegion(uint idRegion, Status status, IDbConnection cn)
        {
            return new Articulos(Db.Con(cn, c => c.Query<Articulo>("SELECT a.* FROM Articulo a WHERE a.Id IN (SELECT IdArticulo FROM ArticuloPrecio "
                + "WHERE IdRegion = @idRegion AND (@status = 0 OR Status = @status)) ORDER BY a.Id", new { idRegion, status })));
        }
    }
}
