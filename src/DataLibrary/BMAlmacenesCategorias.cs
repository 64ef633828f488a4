/*
 * Reads the active article categories, ordered by name, into table Categorias of a new DataSet for
 * callers that bind to ADO.NET tables.
 */
using System.Data;
using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary
{
    public static partial class BMAlmacenes
    {
        /// <summary>The active article categories, as table "Categorias" of a DataSet.</summary>
        public static DataSet Obtenercategorias()
        {
            var ds = new DataSet();
            var tabla = ds.Tables.Add("Categorias");
            using (var cn = Db.Open())
            using (var r = Dapper.SqlMapper.ExecuteReader(cn, "SELECT Id, Nombre FROM Categoria WHERE Status = @Activo ORDER BY Nombre",
                new { Status.Activo }))
                tabla.Load(r);
            return ds;
        }
    }
}
