/*
 * Reads and writes branches, their regions, and which employees may work at which branches. Branch
 * queries filter in SQL, with 0 or empty meaning any. Several variants reach branches through a
 * city, a state, a group, a region or a payment's sale. The SucursalesDePersonal fragment holds
 * the join and WHERE shared by the employee-branch reads, so those queries must bind @idPersonal
 * and @status. Assignments check that the branch and the employee exist, and a new default branch
 * clears the employee's other defaults inside one transaction.
 */
using Dapper;
using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary
{
    public static class BMSucursales
    {
        #region Sucursales
        public static Sucursal ObtenerSucursal(uint id)
        {
            return Db.PorId<Sucursal>("Sucursal", id);
        }

        /// <summary>Branches matching the criteria: Status, IdRegion, IdCiudad and part of Nombre (0 / empty = any).</summary>
        public static Sucursales ObtenerSucursales(Sucursal criterios)
        {
            // A null criteria object becomes a new Sucursal, whose default fields then decide the
            // filters.
            criterios = criterios ?? new Sucursal();
            // Unlike Texto in BMPoliticas, "0" is searched here as a name; only null or empty text
            // becomes NULL and drops the name clause.
            return new Sucursales(Db.Query<Sucursal>("SELECT * FROM Sucursal WHERE (@Status = 0 OR Status = @Status)"
                + " AND (@IdRegion = 0 OR IdRegion = @IdRegion) AND (@IdCiudad = 0 OR IdCiudad = @IdCiudad)"
                + " AND (@Nombre IS NULL OR Nombre LIKE CONCAT('%', @Nombre, '%')) ORDER BY Nombre",
                new { criterios.Status, criterios.IdRegion, criterios.IdCiudad, Nombre = string.IsNullOrEmpty(criterios.Nombre) ? null : criterios.Nombre }));
        }

        /// <summary>The branches sharing with branch idSucursal its group or its region (tipo); the branch itself included.</summary>
        public static Sucursales ObtenerSucursalesPorGrupo(uint idSucursal, TipoGrupo tipo, Status status)
        {
            // campo is one of two fixed column names, so only they reach the SQL text; any tipo
            // other than Region groups by Grupo.
            var campo = tipo == TipoGrupo.Region ? "IdRegion" : "Grupo";
            // The joined row g is the reference branch and every s with the same value matches, so
            // an unknown idSucursal, or a NULL in that column, yields no rows.
            return new Sucursales(Db.Query<Sucursal>("SELECT s.* FROM Sucursal s JOIN Sucursal g ON g.Id = @idSucursal AND g." + campo + " = s." + campo
                + " WHERE (@status = 0 OR s.Status = @status) ORDER BY s.Nombre", new { idSucursal, status }));
        }

        public static Sucursales ObtenerSucursales(Status status)
        {
            return ObtenerSucursales(new Sucursal { Status = status });
        }

        /// <summary>The branch of the payment's sale.</summary>
        public static Sucursal ObtenerSucursalPorPago(uint idPago)
        {
            // The branch is found by going from Pago to Venta to Sucursal, so a payment with no
            // matching sale gives no result.
            return Db.First<Sucursal>("SELECT s.* FROM Sucursal s JOIN Venta v ON v.IdSucursal = s.Id JOIN Pago p ON p.IdVenta = v.Id WHERE p.Id = @idPago", new { idPago });
        }

        public static Sucursales ObtenerSucursalesPorCiudad(uint idCiudad, Status status)
        {
            return new Sucursales(Db.Query<Sucursal>("SELECT * FROM Sucursal WHERE IdCiudad = @idCiudad AND (@status = 0 OR Status = @status) ORDER BY Nombre",
                new { idCiudad, status }));
        }

        public static Sucursales ObtenerSucursalesPorEstado(uint idEstado, Status status)
        {
            return new Sucursales(Db.Query<Sucursal>("SELECT s.* FROM Sucursal s JOIN Ciudad c ON c.Id = s.IdCiudad"
                + " WHERE c.IdEstado = @idEstado AND (@status = 0 OR s.Status = @status) ORDER BY s.Nombre", new { idEstado, status }));
        }

        /// <summary>Cities of a state (0 = any) having a branch; status applies to both city and branch.</summary>
        public static Ciudades ObtenerCiudadesConSucursal(uint idEstado, Status status)
        {
            // The EXISTS lists each city once, however many branches it has.
            return new Ciudades(Db.Query<Ciudad>("SELECT c.* FROM Ciudad c WHERE (@idEstado = 0 OR c.IdEstado = @idEstado)"
                + " AND (@status = 0 OR c.Status = @status) AND EXISTS (SELECT 1 FROM Sucursal s WHERE s.IdCiudad = c.Id"
                + " AND (@status = 0 OR s.Status = @status)) ORDER BY c.Nombre", new { idEstado, status }));
        }

        public static bool GuardarSucursal(Sucursal registro)
        {
            return Db.Save(registro, "Sucursal");
        }

        public static Sucursal CancelarSucursal(uint id)
        {
            // A false result from the cancel call returns null instead of the reread record.
            return Db.Cancel("Sucursal", id) ? ObtenerSucursal(id) : null;
        }

        public static Sucursales CancelarSucursales(uint[] ids)
        {
            return new Sucursales(Db.Cancel<Sucursal>("Sucursal", ids));
        }
        #endregion

        #region Sucursales del personal
        /// <summary>
        /// The fragment starts at FROM so that each query can put its own column list before it and
        /// its own condition and ordering after it.
        /// </summary>
        const string SucursalesDePersonal = " FROM SucursalPersonal sp JOIN Sucursal s ON s.Id = sp.IdSucursal"
            + " WHERE sp.IdPersonal = @idPersonal AND (@status = 0 OR s.Status = @status)";

        /// <summary>The branches of the signed-in employee.</summary>
        public static SucursalesPersonal ObtenerSucursalesPorPersonal(Status status)
        {
            return ObtenerSucursalesPorPersonal(BMPersonal.ObtenerIdEmpleadoEnSesion(), status);
        }

        /// <summary>The branches assigned to an employee, the default one first (status of the branch; Todos = any).</summary>
        public static SucursalesPersonal ObtenerSucursalesPorPersonal(uint idPersonal, Status status)
        {
            // Predeterminada DESC puts the default branch first, then the rest by name.
            return new SucursalesPersonal(Db.Query<SucursalPersonal>("SELECT sp.*, s.Nombre, s.Status" + SucursalesDePersonal
                + " ORDER BY sp.Predeterminada DESC, s.Nombre", new { idPersonal, status }));
        }

        /// <summary>The branches of the signed-in employee, each with the whole branch.</summary>
        public static SucursalesPersonal ObtenerSucursalesPorPersonalCompleta(Status status)
        {
            return Completa(status, "");
        }

        /// <summary>As ObtenerSucursalesPorPersonalCompleta, only the branches that give technical service.</summary>
        public static SucursalesPersonal ObtenerSucursalesPorPersonalCompletaServices(Status status)
        {
            return Completa(status, " AND s.Servicios = 1");
        }

        static SucursalesPersonal Completa(Status status, string condicion)
        {
            // Dapper maps each row to a SucursalPersonal and a Sucursal, split at an Id column,
            // and the lambda attaches the branch to its assignment. s.Nombre and s.Status are
            // selected before s.* so the SucursalPersonal part receives them. The employee is
            // always the signed-in one.
            using (var cn = Db.Open())
                return new SucursalesPersonal(cn.Query<SucursalPersonal, Sucursal, SucursalPersonal>(
                    "SELECT sp.*, s.Nombre, s.Status, s.*" + SucursalesDePersonal + condicion + " ORDER BY sp.Predeterminada DESC, s.Nombre",
                    (sp, s) => { sp.Sucursal = s; return sp; },
                    new { idPersonal = BMPersonal.ObtenerIdEmpleadoEnSesion(), status }, splitOn: "Id"));
        }

        /// <summary>Assigns the branch to the employee (or updates the assignment); a default branch replaces the previous default.</summary>
        public static bool AsignarSucursalAPersonal(uint idSucursal, uint idPersonal, bool predeterminada)
        {
            // Both existence checks run before the transaction opens.
            if (!Db.Existe("Sucursal", idSucursal) || !Db.Existe("Empleado", idPersonal)) return false;
            return Db.InTransaction((cn, tx) =>
            {
                // Clearing every default of the employee before the upsert leaves the new branch
                // as the only default.
                if (predeterminada)
                    cn.Execute("UPDATE SucursalPersonal SET Predeterminada = 0 WHERE IdPersonal = @idPersonal", new { idPersonal }, tx);
                // On an existing assignment only Predeterminada changes, so assigning with
                // predeterminada false also removes that branch's default mark.
                cn.Execute("INSERT INTO SucursalPersonal (IdSucursal, IdPersonal, Predeterminada) VALUES (@idSucursal, @idPersonal, @predeterminada)"
                    + " ON DUPLICATE KEY UPDATE Predeterminada = @predeterminada", new { idSucursal, idPersonal, predeterminada }, tx);
                return true;
            });
        }

        /// <summary>Adds the existing branches of ids to the employee's (those already assigned stay as they are).</summary>
        public static bool AsignarSucursalesAPersonal(uint[] ids, uint idPersonal)
        {
            if (ids == null || ids.Length == 0 || !Db.Existe("Empleado", idPersonal)) return false;
            // Selecting from Sucursal drops ids with no branch, and INSERT IGNORE skips pairs
            // already present; true is returned even when nothing was added.
            Db.Execute("INSERT IGNORE INTO SucursalPersonal (IdSucursal, IdPersonal) SELECT Id, @idPersonal FROM Sucursal WHERE Id IN @ids",
                new { ids, idPersonal });
            return true;
        }

        public static bool EliminarSucursalDePersonal(uint idSucursal, uint idPersonal)
        {
            return Db.Desvincular("Sucursal", idSucursal, "Personal", idPersonal);
        }
        #endregion

        #region Regiones
        public static Region ObtenerRegion(uint id)
        {
            return Db.PorId<Region>("Region", id);
        }

        public static Regiones ObtenerRegiones(Status status)
        {
            return new Regiones(Db.Query<Region>("SELECT * FROM Region WHERE (@status = 0 OR Status = @status) ORDER BY Nombre", new { status }));
        }

        public static Region GuardarRegion(Region registro)
        {
            // The caller's object is returned when the save succeeds, and null otherwise.
            return Db.Save(registro, "Region") ? registro : null;
        }

        public static Region CancelarRegion(uint id)
        {
            return Db.Cancel("Region", id) ? ObtenerRegion(id) : null;
        }

        public static Regiones CancelarRegiones(uint[] ids)
        {
            return new Regiones(Db.Cancel<Region>("Region", ids));
        }
        #endregion
    }
}
