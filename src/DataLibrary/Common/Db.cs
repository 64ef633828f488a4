using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using MySqlConnector;
using Nyx.DataLibrary.Configuration;
using Nyx.Entities;

namespace Nyx.DataLibrary.Common
{
    /// <summary>
    /// Opens connections to the ERP database and runs Dapper queries; the shared pieces of the BM classes.
    /// </summary>
    public static class Db
    {
        static readonly ConcurrentDictionary<string, string[]> _columnas = new ConcurrentDictionary<string, string[]>();

        public static IDbConnection Open()
        {
            var cn = new MySqlConnection(Globales.ConnectionString);
            cn.Open();
            return cn;
        }

        /// <summary>Runs f on the caller's connection cn or, when it is null, on one opened for it.</summary>
        public static T Con<T>(IDbConnection cn, Func<IDbConnection, T> f)
        {
            using (var propia = cn == null ? Open() : null) return f(cn ?? propia);
        }

        public static List<T> Query<T>(string sql, object args = null)
        {
            using (var cn = Open()) return cn.Query<T>(sql, args).ToList();
        }

        /// <summary>The query limited to page pagina (1-based) of registros rows, or every row when either is 0; the args go into p.</summary>
        static string Pagina(string sql, DynamicParameters p, uint pagina, uint registros)
        {
            if (pagina == 0 || registros == 0) return sql;
            p.Add("pRegistros", registros);
            p.Add("pDesde", (pagina - 1) * registros);
            return sql + " LIMIT @pRegistros OFFSET @pDesde";
        }

        /// <summary>Page pagina (1-based) of registros rows of the query, or every row when either is 0.</summary>
        public static List<T> Query<T>(string sql, object args, uint pagina, uint registros)
        {
            var p = new DynamicParameters(args);
            return Query<T>(Pagina(sql, p, pagina, registros), p);
        }

        /// <summary>
        /// The query (paged as Query) as table nombre of a DataSet, row by row: DataTable.Load would merge the rows that share a key.
        /// </summary>
        public static DataSet Tabla(string nombre, string sql, object args, uint pagina = 0, uint registros = 0)
        {
            var p = new DynamicParameters(args);
            sql = Pagina(sql, p, pagina, registros);
            var ds = new DataSet();
            var tabla = ds.Tables.Add(nombre);
            using (var cn = Open())
            using (var r = cn.ExecuteReader(sql, p))
            {
                for (var i = 0; i < r.FieldCount; i++) tabla.Columns.Add(r.GetName(i), r.GetFieldType(i));
                var valores = new object[r.FieldCount];
                while (r.Read()) { r.GetValues(valores); tabla.Rows.Add(valores); }
            }
            return ds;
        }

        /// <summary>Rows of a name-and-status catalogue whose name contains nombre ("": any) with status (Todos: any), by orden.</summary>
        public static List<T> PorNombre<T>(string tabla, string nombre, Status status, string orden, uint pagina, uint registros)
        {
            return Query<T>("SELECT * FROM " + tabla + " WHERE (@nombre = '' OR Nombre LIKE CONCAT('%', @nombre, '%')) AND (@status = 0 OR Status = @status) ORDER BY " + orden,
                new { nombre, status }, pagina, registros);
        }

        public static T First<T>(string sql, object args = null)
        {
            using (var cn = Open()) return cn.QueryFirstOrDefault<T>(sql, args);
        }

        /// <summary>The row of the table with the id, or null.</summary>
        public static T PorId<T>(string tabla, uint id)
        {
            return First<T>("SELECT * FROM " + tabla + " WHERE Id = @id", new { id });
        }

        /// <summary>The row of the table with the id, locked until the transaction ends; null when there is none.</summary>
        public static T Bloquear<T>(IDbConnection cn, IDbTransaction tx, string tabla, uint id)
        {
            return cn.QueryFirstOrDefault<T>("SELECT * FROM " + tabla + " WHERE Id = @id FOR UPDATE", new { id }, tx);
        }

        /// <summary>
        /// Links row id1 of table uno (of tabla1, when the rows are not in a table of that name) with row id2 of table dos in table uno + dos
        /// (columns Id{uno}, Id{dos}); true when they are linked, which needs both rows.
        /// </summary>
        public static bool Vincular(string uno, uint id1, string dos, uint id2, string tabla1 = null)
        {
            var args = new { id1, id2 };
            Execute("INSERT IGNORE INTO " + uno + dos + " (Id" + uno + ", Id" + dos + ") SELECT x.Id, y.Id FROM " + (tabla1 ?? uno) + " x JOIN " + dos
                + " y ON y.Id = @id2 WHERE x.Id = @id1", args);
            return First<int>("SELECT COUNT(*) FROM " + uno + dos + " WHERE Id" + uno + " = @id1 AND Id" + dos + " = @id2", args) > 0;
        }

        /// <summary>Removes the link of Vincular; true when there was one.</summary>
        public static bool Desvincular(string uno, uint id1, string dos, uint id2)
        {
            return Execute("DELETE FROM " + uno + dos + " WHERE Id" + uno + " = @id1 AND Id" + dos + " = @id2", new { id1, id2 }) > 0;
        }

        /// <summary>Whether the table has a row with the id (read through cn and tx when given).</summary>
        public static bool Existe(string tabla, uint id, IDbConnection cn = null, IDbTransaction tx = null)
        {
            return Con(cn, c => c.ExecuteScalar<int>("SELECT COUNT(*) FROM " + tabla + " WHERE Id = @id", new { id }, tx)) > 0;
        }

        public static int Execute(string sql, object args = null)
        {
            using (var cn = Open()) return cn.Execute(sql, args);
        }

        /// <summary>Runs work in one transaction: committed when it returns true, rolled back otherwise.</summary>
        public static bool InTransaction(Func<IDbConnection, IDbTransaction, bool> work)
        {
            using (var cn = Open())
            using (var tx = cn.BeginTransaction())
            {
                if (!work(cn, tx)) { tx.Rollback(); return false; }
                tx.Commit();
                return true;
            }
        }

        /// <summary>
        /// " WHERE ..." of the conditions (text with {0} for the value) paired with values, leaving out those whose value
        /// is not given (null, "", 0 or DateTime.MinValue); the values go into p. Always a WHERE: "1" when none is given.
        /// </summary>
        public static string Filtro(DynamicParameters p, params object[] condiciones)
        {
            var w = new List<string> { "1" };
            for (var i = 0; i + 1 < condiciones.Length; i += 2)
            {
                var v = condiciones[i + 1];
                if (v == null || v as string == "" || (v is DateTime d ? d == DateTime.MinValue : !(v is string) && Convert.ToDecimal(v) == 0)) continue;
                p.Add("f" + i, v);
                w.Add(string.Format((string)condiciones[i], "@f" + i));
            }
            return " WHERE " + string.Join(" AND ", w);
        }

        /// <summary>Each column (after alias, e.g. "v.") equals the parameter of its name, or that parameter is 0 (any): the conditions joined by AND.</summary>
        public static string Iguales(string alias, params string[] columnas)
        {
            return string.Join(" AND ", columnas.Select(c => "(@" + c + " = 0 OR " + alias + c + " = @" + c + ")"));
        }

        /// <summary>The end of a date range as an exclusive bound: the next day (MinValue stays: no bound).</summary>
        public static DateTime Hasta(DateTime fecha)
        {
            return fecha == DateTime.MinValue ? fecha : fecha.Date.AddDays(1);
        }

        /// <summary>The day of fecha (plus mas days); null for MinValue, the "any" of a date filter.</summary>
        public static DateTime? Dia(DateTime fecha, int mas = 0)
        {
            return fecha == DateTime.MinValue ? (DateTime?)null : fecha.Date.AddDays(mas);
        }

        static string[] Columnas(IDbConnection cn, IDbTransaction tx, string tabla)
        {
            return _columnas.GetOrAdd(tabla, t => cn.Query<string>(
                "SELECT COLUMN_NAME FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @t", new { t }, tx).ToArray());
        }

        /// <summary>
        /// Stores the entity's properties that are columns of the table: a new row when Id is 0 (the new Id
        /// is written back), else an update of the row with that Id. A record sent without a status is stored Activo.
        /// </summary>
        public static bool Save<T>(T entity, string tabla, IDbConnection cn, IDbTransaction tx = null)
        {
            var status = typeof(T).GetProperty("Status");
            if (status != null && status.PropertyType == typeof(Status) && (Status)status.GetValue(entity) == Status.Todos)
                status.SetValue(entity, Status.Activo);
            var id = typeof(T).GetProperty("Id");
            var props = typeof(T).GetProperties().Select(p => p.Name).ToList();
            var cols = Columnas(cn, tx, tabla).Where(c => c != "Id" && props.Contains(c)).ToArray();
            if (Convert.ToUInt32(id.GetValue(entity)) == 0)
            {
                cn.Execute("INSERT INTO " + tabla + " (" + string.Join(", ", cols) + ") VALUES ("
                    + string.Join(", ", cols.Select(c => "@" + c)) + ")", entity, tx);
                id.SetValue(entity, Convert.ChangeType(cn.ExecuteScalar<ulong>("SELECT LAST_INSERT_ID()", null, tx), id.PropertyType));
                return true;
            }
            return cn.Execute("UPDATE " + tabla + " SET " + string.Join(", ", cols.Select(c => c + " = @" + c))
                + " WHERE Id = @Id", entity, tx) > 0;
        }

        public static bool Save<T>(T entity, string tabla)
        {
            using (var cn = Open()) return Save(entity, tabla, cn);
        }

        /// <summary>Copies every property of desde onto hacia.</summary>
        public static void Copiar<T>(T desde, T hacia)
        {
            foreach (var p in typeof(T).GetProperties()) p.SetValue(hacia, p.GetValue(desde));
        }

        /// <summary>Marks the row cancelled.</summary>
        public static bool Cancel(string tabla, uint id)
        {
            return Execute("UPDATE " + tabla + " SET Status = @Cancelado WHERE Id = @id", new { Status.Cancelado, id }) > 0;
        }

        /// <summary>Gives the rows of ids the status and returns them as they now stand, by Id.</summary>
        public static List<T> CambiarStatus<T>(string tabla, uint[] ids, Status status)
        {
            if (ids == null || ids.Length == 0) return new List<T>();
            Execute("UPDATE " + tabla + " SET Status = @status WHERE Id IN @ids", new { ids, status });
            return Query<T>("SELECT * FROM " + tabla + " WHERE Id IN @ids ORDER BY Id", new { ids });
        }

        /// <summary>Marks the rows cancelled and returns them as they now stand.</summary>
        public static List<T> Cancel<T>(string tabla, uint[] ids)
        {
            return CambiarStatus<T>(tabla, ids, Status.Cancelado);
        }
    }
}
