/*
 * Reads, stores and cancels the catalogues behind credit sales: terms, payment periods, credit
 * forms and credit policies, plus the rows tied to a policy. Every lookup is parameterised SQL in
 * which zero, empty text, "0" or an enum's zero member means no filter; Texto and the "@x = 0 OR"
 * clauses carry this out. Calendario joins three catalogues: it reads a policy, then its term for
 * the number of payments and its period for the gap in days. Classification, tier and promotion
 * writes first call Db.Existe on PoliticaCredito and stop when it returns false. Bulk deletes and
 * status changes return true whatever they touch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary
{
    /// <summary>
    /// Credit terms, payment periods, credit forms and credit policies, with the suppliers, branches, customers,
    /// employees and articles a policy is linked to, its wallet tiers and its promotions.
    /// </summary>
    public static class BMPoliticas
    {
        /// <summary>A text filter: empty, null and "0" mean any.</summary>
        static string Texto(string s)
        {
            // Because "0" is mapped like null, no caller can search for a name that is just the
            // text "0".
            return string.IsNullOrEmpty(s) || s == "0" ? "" : s;
        }

        #region Plazos
        public static Plazo ObtenerPlazo(uint id)
        {
            return Db.PorId<Plazo>("Plazo", id);
        }

        /// <summary>Terms whose name contains the filter's, with its status (empty / Todos: any).</summary>
        public static Plazos ObtenerPlazos(Plazo filtro, uint pagina, uint registros)
        {
            return new Plazos(Db.PorNombre<Plazo>("Plazo", Texto(filtro?.Nombre), filtro?.Status ?? Status.Todos, "Nombre, Id", pagina, registros));
        }

        public static bool GuardarPlazo(Plazo registro)
        {
            // A null record is rejected before Db.Save is reached, so false comes back without any
            // call; the other Guardar methods follow the same pattern.
            return registro != null && Db.Save(registro, "Plazo");
        }

        public static Plazo CancelarPlazo(uint id)
        {
            // The result of the cancel call is ignored, and the record is reread afterwards
            // whether or not anything changed, so the caller sees its stored state.
            Db.Cancel("Plazo", id);
            return ObtenerPlazo(id);
        }

        public static Plazos CancelarPlazos(uint[] ids)
        {
            return new Plazos(Db.Cancel<Plazo>("Plazo", ids));
        }
        #endregion

        #region Periodos
        public static Periodo ObtenerPeriodo(uint id)
        {
            return Db.PorId<Periodo>("Periodo", id);
        }

        /// <summary>Periods whose name contains the filter's, with its status (empty / Todos: any).</summary>
        public static Periodos ObtenerPeriodos(Periodo filtro, uint pagina, uint registros)
        {
            return new Periodos(Db.PorNombre<Periodo>("Periodo", Texto(filtro?.Nombre), filtro?.Status ?? Status.Todos, "Nombre, Id", pagina, registros));
        }

        public static bool GuardarPeriodo(Periodo registro)
        {
            return registro != null && Db.Save(registro, "Periodo");
        }

        public static Periodo CancelarPeriodo(uint id)
        {
            Db.Cancel("Periodo", id);
            return ObtenerPeriodo(id);
        }

        public static Periodos CancelarPeriodos(uint[] ids)
        {
            return new Periodos(Db.Cancel<Periodo>("Periodo", ids));
        }
        #endregion

        #region Formas de crédito
        public static FormaCredito ObtenerFormaCredito(uint id)
        {
            return Db.PorId<FormaCredito>("FormaCredito", id);
        }

        /// <summary>Credit forms matching the filter (see the other overload).</summary>
        public static FormasCredito ObtenerFormasCredito(FormaCredito filtro, uint pagina, uint registros)
        {
            // A null filter is replaced by a new FormaCredito, so that object's default field
            // values decide what is matched.
            var f = filtro ?? new FormaCredito();
            return ObtenerFormasCredito(f.Nombre, f.Tipo, f.Intereses, f.Comision, f.FleteAparte, f.Status, pagina, registros);
        }

        /// <summary>Credit forms whose name contains nombre, of tipo, with the flags and status given (empty, "0", Todos, None: any).</summary>
        public static FormasCredito ObtenerFormasCredito(string nombre, TipoFormaCredito tipo, Logical intereses, Logical comision, Logical fleteAparte, Status status,
            uint pagina = 0, uint registros = 0)
        {
            nombre = Texto(nombre);
            // Each enum argument is compared with 0 in SQL, so the zero member of
            // TipoFormaCredito, Logical or Status switches its clause off; the name clause is a
            // substring match.
            return new FormasCredito(Db.Query<FormaCredito>("SELECT * FROM FormaCredito WHERE (@nombre = '' OR Nombre LIKE CONCAT('%', @nombre, '%'))"
                + " AND (@tipo = 0 OR Tipo = @tipo) AND (@intereses = 0 OR Intereses = @intereses) AND (@comision = 0 OR Comision = @comision)"
                + " AND (@fleteAparte = 0 OR FleteAparte = @fleteAparte) AND (@status = 0 OR Status = @status) ORDER BY Nombre, Id",
                new { nombre, tipo, intereses, comision, fleteAparte, status }, pagina, registros));
        }

        public static bool GuardarFormaCredito(FormaCredito registro)
        {
            return registro != null && Db.Save(registro, "FormaCredito");
        }

        public static FormaCredito CancelarFormaCredito(uint id)
        {
            Db.Cancel("FormaCredito", id);
            return ObtenerFormaCredito(id);
        }

        public static FormasCredito CancelarFormasCredito(uint[] ids)
        {
            return new FormasCredito(Db.Cancel<FormaCredito>("FormaCredito", ids));
        }
        #endregion

        #region Políticas de crédito
        public static PoliticaCredito ObtenerPoliticaCredito(uint id)
        {
            return Db.PorId<PoliticaCredito>("PoliticaCredito", id);
        }

        /// <summary>
        /// The instalments of total under the policy: its term's number of payments (1 at least), one every period's days from desde (the
        /// first after primero periods), each the total's share rounded to cents, the last one taking the cents left.
        /// </summary>
        internal static List<(DateTime Fecha, decimal Importe)> Calendario(uint idPolitica, decimal total, DateTime desde, int primero)
        {
            // A missing policy leaves n at 1 and dias at 0, which gives a single instalment of the
            // whole total dated desde.
            var politica = ObtenerPoliticaCredito(idPolitica);
            // Math.Max keeps n at 1 or more, so a term with no payments, or a missing term, never
            // leads to a division by zero.
            var n = Math.Max(1, politica == null ? 0 : ObtenerPlazo(politica.IdPlazo)?.Pagos ?? 0);
            var dias = politica == null ? 0 : ObtenerPeriodo(politica.IdPeriodo)?.Dias ?? 0;
            // Math.Round with no mode rounds halves to the even cent; for a total of 100 and n of
            // 6, parte is 16.67.
            var parte = Math.Round(total / n, 2);
            // The last instalment takes up the rounding: with total 100 and n 6 it is 100 - 5 ×
            // 16.67 = 16.65. Dates step by dias × (i + primero); with dias 15 and primero 1 they
            // fall 15, 30, 45 days after desde, and with primero 0 the first falls on desde
            // itself.
            return Enumerable.Range(0, (int)n).Select(i => (desde.AddDays(dias * (i + primero)), i < n - 1 ? parte : total - parte * (n - 1))).ToList();
        }

        /// <summary>Policies matching the filter's term, period, form, price type, kind, set (Clase), name and status (0 / empty / Todos: any).</summary>
        public static PoliticasCredito ObtenerPoliticasCredito(PoliticaCredito filtro, uint pagina, uint registros)
        {
            var f = filtro ?? new PoliticaCredito();
            // This overload never filters by date, passing MinValue for both ends, but it does
            // pass the filter's Clase and the paging arguments through.
            return Buscar(f.IdPlazo, f.IdPeriodo, f.IdFormaCredito, f.IdPrecio, f.Tipo, f.Clase, f.Nombre, DateTime.MinValue, DateTime.MinValue, f.Status, pagina, registros);
        }

        /// <summary>Policies matching the filters, saved from fechaInicial to fechaFinal (0 / "0" / MinValue / Todos: any).</summary>
        public static PoliticasCredito ObtenerPoliticasCredito(uint idPlazo, uint idPeriodo, uint idFormaCredito, uint idPrecio, TipoPolitica tipo, string nombre,
            DateTime fechaInicial, DateTime fechaFinal, Status status)
        {
            // This overload leaves Clase unfiltered, because null becomes the empty string below,
            // and it passes 0 for both paging arguments.
            return Buscar(idPlazo, idPeriodo, idFormaCredito, idPrecio, tipo, null, nombre, fechaInicial, fechaFinal, status, 0, 0);
        }

        static PoliticasCredito Buscar(uint idPlazo, uint idPeriodo, uint idFormaCredito, uint idPrecio, TipoPolitica tipo, string clase, string nombre,
            DateTime fechaInicial, DateTime fechaFinal, Status status, uint pagina, uint registros)
        {
            // The date range is half-open: Fecha must be at or after @desde and strictly before
            // @hasta, and each end is dropped when its value reaches the SQL as NULL. Both public
            // overloads share this one query.
            return new PoliticasCredito(Db.Query<PoliticaCredito>("SELECT * FROM PoliticaCredito WHERE (@idPlazo = 0 OR IdPlazo = @idPlazo)"
                + " AND (@idPeriodo = 0 OR IdPeriodo = @idPeriodo) AND (@idFormaCredito = 0 OR IdFormaCredito = @idFormaCredito)"
                + " AND (@idPrecio = 0 OR IdPrecio = @idPrecio) AND (@tipo = 0 OR Tipo = @tipo) AND (@clase = '' OR Clase = @clase)"
                + " AND (@nombre = '' OR Nombre LIKE CONCAT('%', @nombre, '%')) AND (@desde IS NULL OR Fecha >= @desde) AND (@hasta IS NULL OR Fecha < @hasta)"
                + " AND (@status = 0 OR Status = @status) ORDER BY Nombre, Id",
                new { idPlazo, idPeriodo, idFormaCredito, idPrecio, tipo, clase = clase ?? "", nombre = Texto(nombre), desde = Db.Dia(fechaInicial),
                    hasta = Db.Dia(fechaFinal, 1), status }, pagina, registros));
        }

        /// <summary>The policies linked to the supplier, with status (Todos: any).</summary>
        public static PoliticasCredito ObtenerPoliticasCreditoPorProveedor(uint idProveedor, Status status)
        {
            // Membership comes only from the PoliticaProveedor rows; a policy appears once for
            // each link row it has with the supplier, ordered by name alone.
            return new PoliticasCredito(Db.Query<PoliticaCredito>("SELECT p.* FROM PoliticaCredito p JOIN PoliticaProveedor x ON x.IdPolitica = p.Id"
                + " WHERE x.IdProveedor = @idProveedor AND (@status = 0 OR p.Status = @status) ORDER BY p.Nombre", new { idProveedor, status }));
        }

        /// <summary>
        /// The active policies of kind tipo (Ninguna: any) linked to the branch; with idRazonSocial (0: any), only those
        /// linked to a customer of that company name.
        /// </summary>
        public static PoliticasCredito ObtenerPoliticasVigentesPorSucursal(uint idSucursal, uint idRazonSocial, TipoPolitica tipo)
        {
            // The status is fixed to Activo instead of being taken from the caller; the anonymous
            // member Status.Activo is named Activo, which is what binds @Activo. The EXISTS
            // reaches the company name through PoliticaCliente and ClienteRazonSocial, so a policy
            // qualifies when any one of its customers carries that company name.
            return new PoliticasCredito(Db.Query<PoliticaCredito>("SELECT p.* FROM PoliticaCredito p JOIN PoliticaSucursal x ON x.IdPolitica = p.Id"
                + " WHERE x.IdSucursal = @idSucursal AND p.Status = @Activo AND (@tipo = 0 OR p.Tipo = @tipo) AND (@idRazonSocial = 0 OR EXISTS"
                + " (SELECT 1 FROM PoliticaCliente c JOIN ClienteRazonSocial r ON r.IdCliente = c.IdCliente WHERE c.IdPolitica = p.Id AND r.IdRazonSocial = @idRazonSocial))"
                + " ORDER BY p.Nombre", new { idSucursal, idRazonSocial, tipo, Status.Activo }));
        }

        /// <summary>Saves the policy; one sent without a date is dated now.</summary>
        public static bool GuardarPoliticaCredito(PoliticaCredito registro)
        {
            if (registro == null) return false;
            // The date is written onto the caller's object, and the date range in Buscar filters
            // on this Fecha.
            if (registro.Fecha == DateTime.MinValue) registro.Fecha = DateTime.Now;
            return Db.Save(registro, "PoliticaCredito");
        }

        public static PoliticaCredito CancelarPoliticaCredito(uint id)
        {
            Db.Cancel("PoliticaCredito", id);
            return ObtenerPoliticaCredito(id);
        }

        public static PoliticasCredito CancelarPoliticasCredito(uint[] ids)
        {
            return new PoliticasCredito(Db.Cancel<PoliticaCredito>("PoliticaCredito", ids));
        }
        #endregion

        #region Vínculos de la política (proveedores, sucursales, clientes, empleados)
        /// <summary>The rows of table (Proveedor, Sucursal, Cliente, Empleado) linked to the policy in table Politica{table}.</summary>
        static List<T> Vinculados<T>(string tabla, uint idPolitica)
        {
            // The table name is spliced into the SQL text, so only the fixed names used in this
            // class may be passed; with Cliente the query joins Cliente t to PoliticaCliente x on
            // x.IdCliente = t.Id.
            return Db.Query<T>("SELECT t.* FROM " + tabla + " t JOIN Politica" + tabla + " x ON x.Id" + tabla + " = t.Id WHERE x.IdPolitica = @idPolitica ORDER BY t.Nombre",
                new { idPolitica });
        }

        static bool DesvincularTodos(string tabla, uint idPolitica)
        {
            // The row count is discarded, so true is returned even when the policy had no links.
            Db.Execute("DELETE FROM Politica" + tabla + " WHERE IdPolitica = @idPolitica", new { idPolitica });
            return true;
        }

        public static Proveedor ObtenerProveedorPorId(uint id)
        {
            return BMCompras.ObtenerProveedor(id);
        }

        public static Proveedores ObtenerProveedoresPorPolitica(uint idPolitica)
        {
            return new Proveedores(Vinculados<Proveedor>("Proveedor", idPolitica));
        }

        public static bool AsociarPoliticaConProveedor(uint idPolitica, uint idProveedor)
        {
            // The four link pairs all call Db.Vincular and Db.Desvincular with "Politica" and the
            // policy id first and the linked table's name and id second; keep that order in any
            // new pair.
            return Db.Vincular("Politica", idPolitica, "Proveedor", idProveedor, "PoliticaCredito");
        }

        public static bool BorrarProveedorPorPolitica(uint idPolitica, uint idProveedor)
        {
            return Db.Desvincular("Politica", idPolitica, "Proveedor", idProveedor);
        }

        public static bool BorrarProveedoresPorPolitica(uint idPolitica)
        {
            return DesvincularTodos("Proveedor", idPolitica);
        }

        public static Sucursales ObtenerSucursalesPorPolitica(uint idPolitica)
        {
            return new Sucursales(Vinculados<Sucursal>("Sucursal", idPolitica));
        }

        public static bool AsociarPoliticaConSucursal(uint idPolitica, uint idSucursal)
        {
            return Db.Vincular("Politica", idPolitica, "Sucursal", idSucursal, "PoliticaCredito");
        }

        public static bool BorrarSucursalPorPolitica(uint idPolitica, uint idSucursal)
        {
            return Db.Desvincular("Politica", idPolitica, "Sucursal", idSucursal);
        }

        public static bool BorrarSucursalesPorPolitica(uint idPolitica)
        {
            return DesvincularTodos("Sucursal", idPolitica);
        }

        public static Clientes ObtenerClientesPorPolitica(uint idPolitica)
        {
            return new Clientes(Vinculados<Cliente>("Cliente", idPolitica));
        }

        public static bool AsociarPoliticaConCliente(uint idPolitica, uint idCliente)
        {
            return Db.Vincular("Politica", idPolitica, "Cliente", idCliente, "PoliticaCredito");
        }

        public static bool BorrarClientePorPolitica(uint idPolitica, uint idCliente)
        {
            return Db.Desvincular("Politica", idPolitica, "Cliente", idCliente);
        }

        public static bool BorrarClientesPorPolitica(uint idPolitica)
        {
            return DesvincularTodos("Cliente", idPolitica);
        }

        public static Empleados ObtenerEmpleadosPorPolitica(uint idPolitica)
        {
            return new Empleados(Vinculados<Empleado>("Empleado", idPolitica));
        }

        public static bool AsociarPoliticaConEmpleado(uint idPolitica, uint idEmpleado)
        {
            return Db.Vincular("Politica", idPolitica, "Empleado", idEmpleado, "PoliticaCredito");
        }

        public static bool BorrarEmpleadoPorPolitica(uint idPolitica, uint idEmpleado)
        {
            return Db.Desvincular("Politica", idPolitica, "Empleado", idEmpleado);
        }

        public static bool BorrarEmpleadosPorPolitica(uint idPolitica)
        {
            return DesvincularTodos("Empleado", idPolitica);
        }
        #endregion

        #region Artículos de la política
        public static Clasificaciones ObtenerArticulosPorPolitica(uint idPolitica)
        {
            // Classifications are read directly from Clasificacion by its IdPolitica column,
            // ordered by Id, and not through a link table.
            return new Clasificaciones(Db.Query<Clasificacion>("SELECT * FROM Clasificacion WHERE IdPolitica = @idPolitica ORDER BY Id", new { idPolitica }));
        }

        /// <summary>Stores the classification (Id written back); false when its policy is unknown.</summary>
        public static bool AsociarPoliticaConArticulo(Clasificacion registro)
        {
            // The && chain stops at the first false, so Db.Save is reached only for a non-null
            // record whose policy passes Db.Existe.
            return registro != null && Db.Existe("PoliticaCredito", registro.IdPolitica) && Db.Save(registro, "Clasificacion");
        }

        /// <summary>Stores every classification or, when one can't be stored, none.</summary>
        public static bool AsociarPoliticaConArticulos(Clasificaciones registros)
        {
            // All stops at the first element that fails, so a null element or an unknown policy
            // ends the loop with false. An empty collection makes All true. Every call inside is
            // given the transaction's own arguments.
            return registros != null && Db.InTransaction((cn, tx) => registros.All(r => r != null
                && Db.Existe("PoliticaCredito", r.IdPolitica, cn, tx) && Db.Save(r, "Clasificacion", cn, tx)));
        }

        public static bool BorrarArticuloPorPolitica(uint idClasificacion)
        {
            // The IdPolitica <> 0 condition keeps classifications with no policy out of reach of
            // this delete; true only when a row was removed.
            return Db.Execute("DELETE FROM Clasificacion WHERE Id = @idClasificacion AND IdPolitica <> 0", new { idClasificacion }) > 0;
        }

        public static bool BorrarArticulosPorPolitica(uint idPolitica)
        {
            // Deletes all of the policy's classifications and returns true even when there were
            // none.
            Db.Execute("DELETE FROM Clasificacion WHERE IdPolitica = @idPolitica", new { idPolitica });
            return true;
        }
        #endregion

        #region Monederos (tabuladores)
        public static Tabuladores ObtenerMonederosPorPolitica(uint idPolitica)
        {
            // Tiers come back in ascending order of their lower limit.
            return new Tabuladores(Db.Query<Tabulador>("SELECT * FROM Tabulador WHERE IdPolitica = @idPolitica ORDER BY LimiteInferior", new { idPolitica }));
        }

        /// <summary>Adds the tier, or updates the policy's tier with the same lower limit; false when the policy is unknown.</summary>
        public static bool AsociarPoliticaConMonedero(Tabulador registro)
        {
            if (registro == null || !Db.Existe("PoliticaCredito", registro.IdPolitica)) return false;
            // MySQL's ON DUPLICATE KEY UPDATE rewrites the upper limit and percentage of a
            // clashing row instead of failing; true is returned whatever the row count.
            Db.Execute("INSERT INTO Tabulador (IdPolitica, LimiteInferior, LimiteSuperior, Porcentaje) VALUES (@IdPolitica, @LimiteInferior, @LimiteSuperior, @Porcentaje)"
                + " ON DUPLICATE KEY UPDATE LimiteSuperior = @LimiteSuperior, Porcentaje = @Porcentaje", registro);
            return true;
        }

        public static bool BorrarMonederoPorPolitica(uint idPolitica, decimal limiteInferior)
        {
            // The lower limit is compared exactly, so the decimal passed must equal the stored
            // one; true only when a row was deleted.
            return Db.Execute("DELETE FROM Tabulador WHERE IdPolitica = @idPolitica AND LimiteInferior = @limiteInferior", new { idPolitica, limiteInferior }) > 0;
        }

        public static bool BorrarMonederosPorPolitica(uint idPolitica)
        {
            Db.Execute("DELETE FROM Tabulador WHERE IdPolitica = @idPolitica", new { idPolitica });
            return true;
        }
        #endregion

        #region Promociones
        public static Promociones ObtenerPromocionesPorPolitica(uint idPolitica)
        {
            return new Promociones(Db.Query<Promocion>("SELECT * FROM Promocion WHERE IdPolitica = @idPolitica ORDER BY Id", new { idPolitica }));
        }

        /// <summary>Stores the promotion (active unless sent with a status); false when its policy is unknown.</summary>
        public static bool AsociarPoliticaConPromocion(Promocion registro)
        {
            return registro != null && Db.Existe("PoliticaCredito", registro.IdPolitica) && Db.Save(registro, "Promocion");
        }

        static bool CambiarStatusPorPolitica(uint idPolitica, Status status)
        {
            // Every promotion of the policy gets the status, whatever its current one, and true is
            // returned even when the policy has none.
            Db.Execute("UPDATE Promocion SET Status = @status WHERE IdPolitica = @idPolitica", new { idPolitica, status });
            return true;
        }

        public static bool CancelarPromocionPorId(uint idPromocion)
        {
            // True when the collection returned for this single id has at least one item; the
            // activate variant below works the same way.
            return Db.CambiarStatus<Promocion>("Promocion", new[] { idPromocion }, Status.Cancelado).Count > 0;
        }

        public static Promociones CancelarPromociones(uint[] ids)
        {
            return new Promociones(Db.CambiarStatus<Promocion>("Promocion", ids, Status.Cancelado));
        }

        public static bool CancelarPromocionesPorPolitica(uint idPolitica)
        {
            return CambiarStatusPorPolitica(idPolitica, Status.Cancelado);
        }

        public static bool ActivarPromocionPorId(uint idPromocion)
        {
            return Db.CambiarStatus<Promocion>("Promocion", new[] { idPromocion }, Status.Activo).Count > 0;
        }

        public static Promociones ActivarPromociones(uint[] ids)
        {
            return new Promociones(Db.CambiarStatus<Promocion>("Promocion", ids, Status.Activo));
        }

        public static bool ActivarPromocionesPorPolitica(uint idPolitica)
        {
            return CambiarStatusPorPolitica(idPolitica, Status.Activo);
        }
        #endregion
    }
}
