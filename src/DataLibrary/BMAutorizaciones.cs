/*
 * Reads and grants the authorizations kept in table Autorizacion, each tied to a sale and carrying
 * a status. Lists can be filtered by status and paged, or taken per sale. Granting goes through
 * one private UPDATE that touches only pending rows and stamps the signed-in employee and the
 * current time; AutorizarTodos grants every pending one of a sale and then returns that sale's
 * full list.
 */
using System;
using Dapper;
using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary
{
    /// <summary>The authorizations that sales ask for when processed (BMVentas.ProcesarVenta).</summary>
    public static class BMAutorizaciones
    {
        internal static string Descripcion(TipoAutorizacion tipo)
        {
            // Only PrecioMenor has its own text; every other type gets the no-stock text.
            return tipo == TipoAutorizacion.PrecioMenor ? "Precio menor al de la política" : "Sin existencia disponible";
        }

        public static DescripcionesTipoAutorizacion ObtenerDescripcionTipos()
        {
            var tipos = new DescripcionesTipoAutorizacion();
            foreach (TipoAutorizacion t in Enum.GetValues(typeof(TipoAutorizacion))) tipos.Add(t, Descripcion(t));
            return tipos;
        }

        public static Autorizacion Obtener(uint id)
        {
            return Db.PorId<Autorizacion>("Autorizacion", id);
        }

        public static Autorizaciones Obtener(StatusAutorizacion status, uint pagina, uint registros)
        {
            // A status of 0 makes the first test true, so every row is listed.
            return new Autorizaciones(Db.Query<Autorizacion>("SELECT * FROM Autorizacion WHERE @status = 0 OR Status = @status ORDER BY Id", new { status }, pagina, registros));
        }

        public static Autorizaciones ObtenerPorVenta(uint idVenta)
        {
            return new Autorizaciones(Db.Query<Autorizacion>("SELECT * FROM Autorizacion WHERE IdVenta = @idVenta ORDER BY Id", new { idVenta }));
        }

        /// <summary>Grants the pending ones of condicion in the name of the signed-in employee.</summary>
        static int Conceder(string condicion, object args)
        {
            var p = new DynamicParameters(args);
            // The employee and status values are added to the caller's parameters, so condicion
            // may use @por, @autorizada and @pendiente besides its own.
            p.AddDynamicParams(new { por = BMPersonal.ObtenerIdEmpleadoEnSesion(), autorizada = StatusAutorizacion.Autorizada, pendiente = StatusAutorizacion.Pendiente });
            // condicion is pasted into the SQL; the pending test makes a second grant of the same
            // row update nothing and return 0.
            return Db.Execute("UPDATE Autorizacion SET Status = @autorizada, AutorizadoPor = @por, FechaAutorizacion = NOW() WHERE Status = @pendiente AND " + condicion, p);
        }

        public static bool Autorizar(uint id)
        {
            // False for an unknown id or one already granted.
            return Conceder("Id = @id", new { id }) > 0;
        }

        public static Autorizaciones AutorizarTodos(uint idVenta)
        {
            // The update count is ignored; the sale's list is returned either way.
            Conceder("IdVenta = @idVenta", new { idVenta });
            return ObtenerPorVenta(idVenta);
        }
    }
}
