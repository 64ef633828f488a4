/*
 * Data-access helpers for the geography catalogue (countries, states, cities, neighbourhoods), VAT
 * rates and identification document types, each a thin wrapper over Db that wraps the returned
 * rows in a collection type. Every list query filters with "(@x = 0 OR column = @x)", so passing 0
 * for a status or parent id drops that condition. Saving returns the same record on success and
 * null otherwise. Cancelling one record reads it back, while cancelling many wraps whatever
 * Db.Cancel<T> returns. Cities and neighbourhoods reach their country only through joins via
 * Estado.IdPais.
 */
using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary
{
    /// <summary>Geography, VAT rates and identification document types.</summary>
    public static partial class BMCommon
    {
        #region Paises
        public static Pais ObtenerPais(uint id)
        {
            return Db.PorId<Pais>("Pais", id);
        }

        public static Paises ObtenerPaises(Status status)
        {
            return new Paises(Db.Query<Pais>("SELECT * FROM Pais WHERE (@status = 0 OR Status = @status) ORDER BY Nombre", new { status }));
        }

        /// <summary>The saved country (with its new Id), or null when nothing was stored.</summary>
        public static Pais GuardarPais(Pais registro)
        {
            return Db.Save(registro, "Pais") ? registro : null;
        }

        public static Pais CancelarPais(uint id)
        {
            // The record is read again after cancelling so the caller gets its stored state. Null
            // is returned when Db.Cancel reports false, so there is no extra read in that case.
            return Db.Cancel("Pais", id) ? ObtenerPais(id) : null;
        }

        public static Paises CancelarPaises(uint[] ids)
        {
            return new Paises(Db.Cancel<Pais>("Pais", ids));
        }
        #endregion

        #region Estados
        public static Estado ObtenerEstado(uint id)
        {
            return Db.PorId<Estado>("Estado", id);
        }

        public static Estados ObtenerEstados(Status status)
        {
            // Passing 0 as idPais makes the country condition always true, so only the status
            // filter applies.
            return ObtenerEstadosPorPais(0, status);
        }

        /// <summary>States of a country (0 = any country).</summary>
        public static Estados ObtenerEstadosPorPais(uint idPais, Status status)
        {
            // For example, with idPais 0 and status 0 both conditions hold for every row, so every
            // state is returned, ordered by name.
            return new Estados(Db.Query<Estado>("SELECT * FROM Estado WHERE (@idPais = 0 OR IdPais = @idPais)"
                + " AND (@status = 0 OR Status = @status) ORDER BY Nombre", new { idPais, status }));
        }

        public static Estado GuardarEstado(Estado registro)
        {
            return Db.Save(registro, "Estado") ? registro : null;
        }

        public static Estado CancelarEstado(uint id)
        {
            return Db.Cancel("Estado", id) ? ObtenerEstado(id) : null;
        }

        public static Estados CancelarEstados(uint[] ids)
        {
            return new Estados(Db.Cancel<Estado>("Estado", ids));
        }
        #endregion

        #region Ciudades
        public static Ciudad ObtenerCiudad(uint id)
        {
            return Db.PorId<Ciudad>("Ciudad", id);
        }

        public static Ciudades ObtenerCiudades(Status status)
        {
            // Passing 0 for both country and state leaves only the status filter.
            return ObtenerCiudadesPorPais(0, 0, status);
        }

        public static Ciudades ObtenerCiudadesPorEstado(uint idEstado, Status status)
        {
            // With idPais 0, the state id alone narrows the result. The join to Estado still runs.
            return ObtenerCiudadesPorPais(0, idEstado, status);
        }

        /// <summary>Cities of a country and state (0 = any).</summary>
        public static Ciudades ObtenerCiudadesPorPais(uint idPais, uint idEstado, Status status)
        {
            // Ciudad is filtered by country through the joined state's IdPais. The inner join
            // drops any city whose IdEstado matches no Estado row.
            return new Ciudades(Db.Query<Ciudad>("SELECT c.* FROM Ciudad c JOIN Estado e ON e.Id = c.IdEstado"
                + " WHERE (@idPais = 0 OR e.IdPais = @idPais) AND (@idEstado = 0 OR c.IdEstado = @idEstado)"
                + " AND (@status = 0 OR c.Status = @status) ORDER BY c.Nombre", new { idPais, idEstado, status }));
        }

        public static Ciudad GuardarCiudad(Ciudad registro)
        {
            return Db.Save(registro, "Ciudad") ? registro : null;
        }

        public static Ciudad CancelarCiudad(uint id)
        {
            return Db.Cancel("Ciudad", id) ? ObtenerCiudad(id) : null;
        }

        public static Ciudades CancelarCiudades(uint[] ids)
        {
            return new Ciudades(Db.Cancel<Ciudad>("Ciudad", ids));
        }

        /// <summary>Neighbourhoods of a city, of a country (0 = any).</summary>
        public static Localidades ObtenerColoniasPorciudad(uint idPais, uint idCiudad, Status status)
        {
            // Two inner joins chain the neighbourhood to its city, and the city to its state, to
            // reach IdPais. Rows with a broken link at either step are left out.
            return new Localidades(Db.Query<Localidad>("SELECT l.* FROM Localidad l JOIN Ciudad c ON c.Id = l.IdCiudad"
                + " JOIN Estado e ON e.Id = c.IdEstado WHERE (@idPais = 0 OR e.IdPais = @idPais) AND (@idCiudad = 0 OR l.IdCiudad = @idCiudad)"
                + " AND (@status = 0 OR l.Status = @status) ORDER BY l.Nombre", new { idPais, idCiudad, status }));
        }
        #endregion

        /// <summary>VAT rates, a page of registros rows (pagina 1-based; 0 = all).</summary>
        public static IVAs ObtenerPorcentajesIVA(Status status, uint pagina, uint registros)
        {
            // Ties on Porcentaje are broken by Id, so rows with equal rates keep a fixed order
            // from one page to the next.
            return new IVAs(Db.Query<IVA>("SELECT * FROM IVA WHERE (@status = 0 OR Status = @status) ORDER BY Porcentaje, Id", new { status }, pagina, registros));
        }

        public static Tipodeidentificaciones obtenerTipodeidentificacion(Status status)
        {
            // Status 0 returns every identification type whatever its status.
            return new Tipodeidentificaciones(Db.Query<Tipodeidentificacion>(
                "SELECT * FROM Tipodeidentificacion WHERE (@status = 0 OR Status = @status) ORDER BY Nombre", new { status }));
        }
    }
}
