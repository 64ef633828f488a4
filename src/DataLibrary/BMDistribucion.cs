/*
 * Keeps the distribution records: catalogues, stock requests between branches, deliveries that
 * name the branch supplying goods for a sale or a request, and transport orders that carry
 * deliveries through EntregaOrden links. Requests go from Pendiente to Procesada or Cancelada, and
 * orders go from Pendiente through Procesada to Finalizada or Cancelada. Status changes are
 * UPDATEs guarded by the expected status, so a repeated call matches no row and returns false.
 * Multi-table writes run inside Db.InTransaction and first lock the request or order row.
 * Processing an order records outgoing stock through BMAlmacenes; finalizing marks sale units
 * delivered and brings transfers into the requesting branch.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary
{
    /// <summary>Distribution: postal codes, zones, vehicles, stock requests between branches, transport orders.</summary>
    public static partial class BMDistribucion
    {
        /// <summary>
        /// Table names passed to the Db helpers; Catalogo splices them into its SQL text.
        /// </summary>
        const string Postal = "CodigoPostal", TablaZona = "Zona", TablaVehiculo = "Vehiculo";

        /// <summary>A delivery (e) that a transport order carries.</summary>
        const string EnOrden = "SELECT 1 FROM EntregaOrden l WHERE l.IdEntrega = e.Id AND l.Status = @Activo";

        static DynamicParameters Args(object args = null)
        {
            var p = new DynamicParameters(args);
            p.AddDynamicParams(new { Status.Activo, Status.Cancelado, venta = TipoOrigenEntrega.Venta, traslado = TipoOrigenEntrega.TrasladoSinCosto,
                pPendiente = StatusPeticion.Pendiente, pProcesada = StatusPeticion.Procesada, pCancelada = StatusPeticion.Cancelada, porEntregar = StatusVenta.PorEntregar,
                oPendiente = StatusOrdenTransporte.Pendiente, oProcesada = StatusOrdenTransporte.Procesada, oFinalizada = StatusOrdenTransporte.Finalizada,
                oCancelada = StatusOrdenTransporte.Cancelada });
            return p;
        }

        /// <summary>
        /// Reads a whole table filtered by status, where a status of 0 keeps every row. An optional
        /// extra condition must begin with " AND" and take its values from args, and args must
        /// always carry a status member. The table name and condition become SQL text, so callers
        /// pass only constants.
        /// </summary>
        static List<T> Catalogo<T>(string tabla, string condicion, object args, uint pagina = 0, uint registros = 0)
        {
            return Db.Query<T>("SELECT * FROM " + tabla + " WHERE (@status = 0 OR Status = @status)" + condicion + " ORDER BY Id", args, pagina, registros);
        }

        #region Codigos postales, zonas y vehiculos
        public static CodigoPostal ObtenerCodigoPostal(uint id) { return Db.PorId<CodigoPostal>(Postal, id); }

        public static CodigosPostales ObtenerCodigosPostales(Status status, uint pagina, uint registros)
        {
            return new CodigosPostales(Catalogo<CodigoPostal>(Postal, "", new { status }, pagina, registros));
        }

        public static CodigosPostales ObtenerCodigosPostalesPorCiudad(uint idCiudad, Status status)
        {
            return new CodigosPostales(Catalogo<CodigoPostal>(Postal, " AND IdCiudad = @idCiudad", new { status, idCiudad }));
        }

        public static CodigoPostal ObtenerCodigoPostalPorCodigo(uint codigo)
        {
            // Only an active postal code is found. If several active rows share the code, the one
            // with the lowest Id wins.
            return Catalogo<CodigoPostal>(Postal, " AND Codigo = @codigo", new { status = Status.Activo, codigo }).FirstOrDefault();
        }

        public static bool GuardarCodigoPostal(CodigoPostal registro) { return Db.Save(registro, Postal); }

        public static bool CancelarCodigoPostal(uint id) { return Db.Cancel(Postal, id); }

        public static CodigosPostales CancelarCodigosPostales(uint[] ids) { return new CodigosPostales(Db.Cancel<CodigoPostal>(Postal, ids)); }

        public static Zona ObtenerZona(uint id) { return Db.PorId<Zona>(TablaZona, id); }

        public static Zonas ObtenerZonas(Status status, uint pagina, uint registros)
        {
            return new Zonas(Catalogo<Zona>(TablaZona, "", new { status }, pagina, registros));
        }

        public static Zonas BuscarZonas(string criterio, Status status, uint pagina, uint registros)
        {
            // criterio is wrapped in % so it matches anywhere in Nombre. A % or _ inside it acts
            // as a wildcard, and a null criterio gives "%%", which matches every non-null name.
            return new Zonas(Catalogo<Zona>(TablaZona, " AND Nombre LIKE @like", new { status, like = "%" + criterio + "%" }, pagina, registros));
        }

        public static bool GuardarZona(Zona registro) { return Db.Save(registro, TablaZona); }

        public static bool CancelarZona(uint id) { return Db.Cancel(TablaZona, id); }

        public static Zonas CancelarZonas(uint[] ids) { return new Zonas(Db.Cancel<Zona>(TablaZona, ids)); }

        public static Vehiculo ObtenerVehiculo(uint id) { return Db.PorId<Vehiculo>(TablaVehiculo, id); }

        public static Vehiculos ObtenerVehiculos(Status status, uint pagina, uint registros)
        {
            return new Vehiculos(Catalogo<Vehiculo>(TablaVehiculo, "", new { status }, pagina, registros));
        }

        public static bool GuardarVehiculo(Vehiculo registro) { return Db.Save(registro, TablaVehiculo); }

        public static bool CancelarVehiculo(uint id) { return Db.Cancel(TablaVehiculo, id); }

        public static Vehiculos CancelarVehiculos(uint[] ids) { return new Vehiculos(Db.Cancel<Vehiculo>(TablaVehiculo, ids)); }
        #endregion

        #region Entregas
        /// <summary>The active deliveries of the documents (of the supplying branch idSucursal, 0: any).</summary>
        static Entregas Entregas(TipoOrigenEntrega origen, uint[] ids, uint idSucursal = 0)
        {
            // A null ids is treated as an empty list, which Dapper expands so that no row matches.
            // idSucursal 0 drops the branch filter.
            return new Entregas(Db.Query<Entrega>("SELECT * FROM Entrega WHERE Status = @Activo AND Origen = @origen AND IdOrigen IN @ids "
                + "AND (@idSucursal = 0 OR IdSucursal = @idSucursal) ORDER BY Id", Args(new { origen, ids = ids ?? new uint[0], idSucursal })));
        }

        /// <summary>What sale idVenta, awaiting delivery, has not yet given to distribution: new deliveries (Id 0) from its branch.</summary>
        static List<Entrega> PorEntregar(IDbConnection cn, IDbTransaction tx, uint idVenta)
        {
            // For each line of the sale, the units still owed are Cantidad - Cancelados -
            // Entregados, less the active deliveries of that article whose IdVenta is still 0.
            // FinalizarOrdenTransporte sets IdVenta once the units count in Entregados. The SIGNED
            // cast lets the difference fall below zero instead of wrapping; only positive rows are
            // kept, cast back for the uint field. Example: 10 ordered, 2 cancelled, 3 delivered
            // and 4 in pending deliveries gives 1; with 6 pending it gives -1 and the line is
            // dropped. A sale not in PorEntregar yields an empty list.
            return cn.Query<Entrega>("SELECT Origen, IdOrigen, IdSucursal, Tipo, IdArticulo, Descripcion, CAST(Cantidad AS UNSIGNED) AS Cantidad FROM (SELECT @venta AS Origen, "
                + "v.Id AS IdOrigen, v.IdSucursal, @tipo AS Tipo, d.IdArticulo, d.Descripcion, CAST(d.Cantidad - d.Cancelados - d.Entregados AS SIGNED) - COALESCE((SELECT "
                + "SUM(e.Cantidad) FROM Entrega e WHERE e.Origen = @venta AND e.IdOrigen = v.Id AND e.IdArticulo = d.IdArticulo AND e.IdVenta = 0 AND e.Status = @Activo), 0) "
                + "AS Cantidad FROM Venta v JOIN DetalleVenta d ON d.IdVenta = v.Id WHERE v.Id = @idVenta AND v.Status = @porEntregar) x WHERE Cantidad > 0 ORDER BY IdArticulo",
                Args(new { idVenta, tipo = TipoEntrega.Venta }), tx).ToList();
        }

        /// <summary>The deliveries of the documents; for sales, also what they still have to give to distribution (Id 0).</summary>
        public static Entregas ObtenerEntregasPorOrigenes(TipoOrigenEntrega origen, uint[] ids)
        {
            var entregas = Entregas(origen, ids);
            // Only sales get the extra rows: one per article still owed, each with Id 0, appended
            // after the stored deliveries. They are read on one shared connection with no
            // transaction.
            if (origen == TipoOrigenEntrega.Venta)
                using (var cn = Db.Open())
                    foreach (var id in ids ?? new uint[0]) entregas.AddRange(PorEntregar(cn, null, id));
            return entregas;
        }

        public static Entregas ObtenerEntregasPorOrigen(TipoOrigenEntrega origen, uint idOrigen)
        {
            return ObtenerEntregasPorOrigenes(origen, new[] { idOrigen });
        }

        /// <summary>The customer of the sale the delivery comes from; null for a transfer.</summary>
        public static Cliente ObtenerClientePorEntrega(uint idEntrega)
        {
            // e.IdOrigen is a sale Id only when Origen is venta, so the filter is what makes the
            // join to Venta meaningful.
            return Db.First<Cliente>("SELECT c.* FROM Entrega e JOIN Venta v ON v.Id = e.IdOrigen JOIN Cliente c ON c.Id = v.IdCliente WHERE e.Id = @idEntrega "
                + "AND e.Origen = @venta", Args(new { idEntrega }));
        }
        #endregion

        #region Peticiones
        static string Articulo(IDbConnection cn, IDbTransaction tx, uint id)
        {
            // Returns null for an unknown article, and Linea then rejects the line.
            return cn.ExecuteScalar<string>("SELECT Descripcion FROM Articulo WHERE Id = @id", new { id }, tx);
        }

        static bool Pendiente(IDbConnection cn, IDbTransaction tx, uint idPeticion)
        {
            // FOR UPDATE locks the request row until the surrounding transaction ends, so two
            // writers to one request take turns and the status read stays true while they work. A
            // missing request gives null and counts as not pending.
            return cn.ExecuteScalar<int?>("SELECT Status FROM Peticion WHERE Id = @idPeticion FOR UPDATE", new { idPeticion }, tx) == (int)StatusPeticion.Pendiente;
        }

        static Peticiones Peticiones(string condicion, DateTime solicitudInicial, DateTime solicitudFinal, DateTime requeridaInicial, DateTime requeridaFinal,
            uint idSucursal, StatusPeticion status, uint pagina, uint registros)
        {
            // A status of 0 keeps every status. A date bound is skipped when its Db.Dia value is
            // null. Lower bounds are inclusive, and upper bounds are compared with < against
            // Db.Dia(date, 1). condicion must begin with " AND" and may use @idSucursal and the
            // Args names.
            return new Peticiones(Db.Query<Peticion>("SELECT * FROM Peticion p WHERE (@status = 0 OR p.Status = @status) AND (@sd IS NULL OR p.FechaSolicitud >= @sd) "
                + "AND (@sh IS NULL OR p.FechaSolicitud < @sh) AND (@rd IS NULL OR p.FechaRequerida >= @rd) AND (@rh IS NULL OR p.FechaRequerida < @rh)" + condicion
                + " ORDER BY p.Id", Args(new { idSucursal, status, sd = Db.Dia(solicitudInicial), sh = Db.Dia(solicitudFinal, 1),
                    rd = Db.Dia(requeridaInicial), rh = Db.Dia(requeridaFinal, 1) }), pagina, registros));
        }

        public static Peticiones ObtenerPeticiones(DateTime solicitudInicial, DateTime solicitudFinal, DateTime requeridaInicial, DateTime requeridaFinal,
            uint idSucursal, StatusPeticion status, uint pagina, uint registros)
        {
            return Peticiones(" AND (@idSucursal = 0 OR p.IdSucursal = @idSucursal)", solicitudInicial, solicitudFinal, requeridaInicial, requeridaFinal,
                idSucursal, status, pagina, registros);
        }

        public static Peticiones ObtenerPeticionesPorGrupo(DateTime solicitudInicial, DateTime solicitudFinal, DateTime requeridaInicial, DateTime requeridaFinal,
            uint idSucursal, StatusPeticion status, uint pagina, uint registros)
        {
            // Keeps the requests of every branch in the same Grupo as idSucursal, that branch
            // included. Here idSucursal 0 is not a wildcard, and a branch whose Grupo is NULL
            // matches nothing under SQL equality.
            return Peticiones(" AND p.IdSucursal IN (SELECT s.Id FROM Sucursal s JOIN Sucursal g ON g.Grupo = s.Grupo WHERE g.Id = @idSucursal)",
                solicitudInicial, solicitudFinal, requeridaInicial, requeridaFinal, idSucursal, status, pagina, registros);
        }

        /// <summary>The requests that branch idSucursal (0: any) supplies, each with those deliveries.</summary>
        public static Peticiones ObtenerPeticionesConEntregas(DateTime solicitudInicial, DateTime solicitudFinal, DateTime requeridaInicial, DateTime requeridaFinal,
            uint idSucursal, StatusPeticion status, uint pagina, uint registros)
        {
            // The page is chosen from requests that have at least one active transfer delivery
            // from the branch. The deliveries of all requests on the page are then read in a
            // single query and grouped by request.
            var lista = Peticiones(" AND EXISTS (SELECT 1 FROM Entrega e WHERE e.Origen = @traslado AND e.IdOrigen = p.Id AND e.Status = @Activo AND (@idSucursal = 0 "
                + "OR e.IdSucursal = @idSucursal))", solicitudInicial, solicitudFinal, requeridaInicial, requeridaFinal, idSucursal, status, pagina, registros);
            var entregas = Entregas(TipoOrigenEntrega.TrasladoSinCosto, lista.Select(p => p.Id).ToArray(), idSucursal).ToLookup(e => e.IdOrigen);
            // A lookup returns an empty sequence rather than failing for a key with no rows, so
            // every request gets a collection.
            lista.ForEach(p => p.Entregas = new Entregas(entregas[p.Id]));
            return lista;
        }

        public static Peticion ObtenerPeticion(uint id)
        {
            var p = Db.PorId<Peticion>("Peticion", id);
            if (p != null) p.Detalle = ObtenerDetallesPeticionPorPeticion(id);
            return p;
        }

        /// <summary>The request with the deliveries that branch idSucursal (0: any) supplies.</summary>
        public static Peticion ObtenerPeticionConEntregas(uint id, uint idSucursal)
        {
            var p = ObtenerPeticion(id);
            if (p != null) p.Entregas = Entregas(TipoOrigenEntrega.TrasladoSinCosto, new[] { id }, idSucursal);
            return p;
        }

        public static Entregas ObtenerEntregasPorPeticiones(uint[] ids)
        {
            return Entregas(TipoOrigenEntrega.TrasladoSinCosto, ids);
        }

        /// <summary>A request changes only while Pendiente; its lines are stored with it.</summary>
        static bool Guardar(IDbConnection cn, IDbTransaction tx, Peticion p)
        {
            // An existing request is locked and must still be Pendiente; a new one (Id 0) is
            // always accepted.
            if (p.Id != 0 && !Pendiente(cn, tx, p.Id)) return false;
            // Status and FechaSolicitud are set here rather than taken from the caller. A request
            // is always saved as Pendiente and keeps the request date it got when first stored.
            p.Status = StatusPeticion.Pendiente;
            p.FechaSolicitud = p.Id == 0 ? DateTime.Now : cn.ExecuteScalar<DateTime>("SELECT FechaSolicitud FROM Peticion WHERE Id = @Id", new { p.Id }, tx);
            // p.Id is read after Db.Save, so new lines receive the Id given to a new request. All
            // stops at the first line that Linea rejects and the result is false. A null Detalle
            // saves the header alone.
            return Db.Save(p, "Peticion", cn, tx) && (p.Detalle ?? new DetallesPeticion()).All(d => { d.IdPeticion = p.Id; return Linea(cn, tx, d); });
        }

        static bool Linea(IDbConnection cn, IDbTransaction tx, DetallePeticion d)
        {
            // A blank description is filled from the article. An unknown article leaves it null
            // and the line is refused, and so is a zero quantity.
            if (string.IsNullOrEmpty(d.Descripcion)) d.Descripcion = Articulo(cn, tx, d.IdArticulo);
            return d.Cantidad > 0 && d.Descripcion != null && Db.Save(d, "DetallePeticion", cn, tx);
        }

        /// <summary>Stores e as a delivery of the request, from branch e.IdSucursal to the branch that asked.</summary>
        static bool Entregar(IDbConnection cn, IDbTransaction tx, uint idPeticion, Entrega e)
        {
            // Every field that ties the delivery to a source is overwritten, so callers decide
            // only the supplying branch, article, quantity and description. Id 0 marks a new row,
            // as elsewhere in this class, and IdVenta 0 means the delivery never counts toward a
            // sale.
            e.Id = e.IdVenta = e.IdExistenciaFisica = 0;
            e.Origen = TipoOrigenEntrega.TrasladoSinCosto;
            e.IdOrigen = idPeticion;
            e.Tipo = TipoEntrega.Traspaso;
            // The receiving branch comes from the request itself.
            e.IdSucursalSolicita = cn.ExecuteScalar<uint>("SELECT IdSucursal FROM Peticion WHERE Id = @idPeticion", new { idPeticion }, tx);
            e.Fecha = DateTime.Now;
            e.Status = Status.Activo;
            if (string.IsNullOrEmpty(e.Descripcion)) e.Descripcion = Articulo(cn, tx, e.IdArticulo);
            // A delivery with no quantity or no supplying branch is refused. Unlike in Linea, a
            // missing description does not stop it.
            return e.Cantidad > 0 && e.IdSucursal != 0 && Db.Save(e, "Entrega", cn, tx);
        }

        public static bool GuardarPeticion(Peticion registro)
        {
            return registro != null && Db.InTransaction((cn, tx) => Guardar(cn, tx, registro));
        }

        /// <summary>The request's deliveries become firm (those sent replace them first): it must have one.</summary>
        public static bool ProcesarPeticion(Peticion registro)
        {
            // If registro carries no deliveries, the stored ones are used as they are. Otherwise
            // CambiarEntregasPeticion replaces them in its own transaction before the status
            // update runs. The UPDATE succeeds only on a Pendiente request that has an active
            // transfer delivery, so a second call, or a request with nothing to supply, returns
            // false.
            if (registro == null || registro.Entregas?.Count > 0 && CambiarEntregasPeticion(registro.Id, registro.Entregas) == null
                || Db.Execute("UPDATE Peticion p SET p.Status = @pProcesada WHERE p.Id = @Id AND p.Status = @pPendiente AND EXISTS (SELECT 1 FROM Entrega e "
                    + "WHERE e.Origen = @traslado AND e.IdOrigen = p.Id AND e.Status = @Activo)", Args(new { registro.Id })) == 0)
                return false;
            // On success, registro reflects the stored status and deliveries.
            registro.Status = StatusPeticion.Procesada;
            registro.Entregas = ObtenerEntregasPorPeticiones(new[] { registro.Id });
            return true;
        }

        /// <summary>While no transport order carries its deliveries; they are cancelled with it.</summary>
        public static bool CancelarPeticion(uint id)
        {
            // Succeeds for a pending or processed request only when none of its deliveries has an
            // active link to a transport order; all its deliveries are then cancelled. The second
            // count is compared with >= 0, so a request with no deliveries still cancels.
            return Db.InTransaction((cn, tx) => cn.Execute("UPDATE Peticion p SET p.Status = @pCancelada WHERE p.Id = @id AND p.Status IN (@pPendiente, @pProcesada) "
                + "AND NOT EXISTS (SELECT 1 FROM Entrega e WHERE e.Origen = @traslado AND e.IdOrigen = p.Id AND EXISTS (" + EnOrden + "))", Args(new { id }), tx) > 0
                && cn.Execute("UPDATE Entrega SET Status = @Cancelado WHERE Origen = @traslado AND IdOrigen = @id", Args(new { id }), tx) >= 0);
        }

        public static DetallePeticion ObtenerDetallePeticion(uint id) { return Db.PorId<DetallePeticion>("DetallePeticion", id); }

        public static DetallesPeticion ObtenerDetallesPeticionPorPeticion(uint idPeticion)
        {
            return new DetallesPeticion(Db.Query<DetallePeticion>("SELECT * FROM DetallePeticion WHERE IdPeticion = @idPeticion ORDER BY Id", new { idPeticion }));
        }

        public static bool GuardarDetallePeticion(DetallePeticion registro)
        {
            // Locks the request and requires it to be Pendiente before Linea stores the line.
            return registro != null && Db.InTransaction((cn, tx) => Pendiente(cn, tx, registro.IdPeticion) && Linea(cn, tx, registro));
        }

        /// <summary>Removes a line of a pending request, with the deliveries of its article.</summary>
        public static bool EliminarDetallePeticion(uint id)
        {
            // The line is read outside the transaction to learn its request and article, and
            // inside it the request must still be pending. Args(d) exposes d.Id, d.IdPeticion and
            // d.IdArticulo as parameters, so every delivery of that article in the request is
            // cancelled.
            var d = ObtenerDetallePeticion(id);
            return d != null && Db.InTransaction((cn, tx) => Pendiente(cn, tx, d.IdPeticion) && cn.Execute("DELETE FROM DetallePeticion WHERE Id = @Id", d, tx) > 0
                && cn.Execute("UPDATE Entrega SET Status = @Cancelado WHERE Origen = @traslado AND IdOrigen = @IdPeticion AND IdArticulo = @IdArticulo", Args(d), tx) >= 0);
        }

        /// <summary>Adds the line (and a delivery of it from branch idSucursal) to the request, stored first when new.</summary>
        public static Entregas AgregarDetallePeticion(uint idSucursal, Peticion peticion, ref DetallePeticion det)
        {
            // A lambda cannot capture a ref parameter, so det is copied to d. Both name the same
            // object, so the Id, IdPeticion and description set below reach the caller.
            var d = det;
            if (peticion == null || d == null || !Db.InTransaction((cn, tx) =>
            {
                // A new request is stored through Guardar, which also saves its Detalle lines and
                // gives it an Id. An existing request must be pending and is locked.
                if (peticion.Id == 0 ? !Guardar(cn, tx, peticion) : !Pendiente(cn, tx, peticion.Id)) return false;
                // Resetting Id makes the line a new one even when the caller passed a stored line.
                d.Id = 0;
                d.IdPeticion = peticion.Id;
                // With idSucursal 0 only the line is added. Otherwise a delivery of the same
                // article and quantity from that branch is created as well.
                return Linea(cn, tx, d) && (idSucursal == 0
                    || Entregar(cn, tx, peticion.Id, new Entrega { IdSucursal = idSucursal, IdArticulo = d.IdArticulo, Cantidad = d.Cantidad, Descripcion = d.Descripcion }));
            })) return null;
            return ObtenerEntregasPorPeticiones(new[] { peticion.Id });
        }

        /// <summary>The deliveries sent replace those of the pending request.</summary>
        public static Entregas CambiarEntregasPeticion(uint idPeticion, Entregas entregas)
        {
            // The request is locked and must be pending. Every delivery it has is cancelled, then
            // each one sent is stored anew through Entregar, and a null list leaves it with none.
            // Deliveries of a pending request are never on an order, because Asignar accepts
            // existing transfer deliveries only from processed requests.
            return Db.InTransaction((cn, tx) => Pendiente(cn, tx, idPeticion)
                && cn.Execute("UPDATE Entrega SET Status = @Cancelado WHERE Origen = @traslado AND IdOrigen = @idPeticion", Args(new { idPeticion }), tx) >= 0
                && (entregas ?? new Entregas()).All(e => Entregar(cn, tx, idPeticion, e))) ? ObtenerEntregasPorPeticiones(new[] { idPeticion }) : null;
        }
        #endregion

        #region Ordenes de transporte
        static StatusOrdenTransporte? Estado(IDbConnection cn, IDbTransaction tx, uint id)
        {
            // Locks the order row for the transaction and returns null when the order does not
            // exist. Every caller treats null as not pending.
            return (StatusOrdenTransporte?)cn.ExecuteScalar<int?>("SELECT Status FROM OrdenTransporte WHERE Id = @id FOR UPDATE", new { id }, tx);
        }

        static EntregasOrigen EntregasDeOrden(uint id)
        {
            // Only deliveries with an active link are returned, so those unassigned or split by
            // CambiarOrigenEntregasPorOrdenTransporte drop out.
            return new EntregasOrigen(Db.Query<EntregaOrigen>("SELECT e.* FROM Entrega e JOIN EntregaOrden l ON l.IdEntrega = e.Id WHERE l.IdOrdenTransporte = @id "
                + "AND l.Status = @Activo ORDER BY e.Id", Args(new { id })));
        }

        static bool Actual(OrdenTransporte registro)
        {
            // Reloads the stored order and its deliveries into registro so the caller sees what
            // the database holds. Returning true lets this call end a chain of checks.
            Db.Copiar(ObtenerOrdenTransporte(registro.Id), registro);
            return true;
        }

        public static OrdenTransporte ObtenerOrdenTransporte(uint id)
        {
            var orden = Db.PorId<OrdenTransporte>("OrdenTransporte", id);
            if (orden != null) orden.Entregas = EntregasDeOrden(id);
            return orden;
        }

        /// <summary>0 / MinValue / Todos: any; the kilometres are the least at leaving and the most at return.</summary>
        public static OrdenesTransporte ObtenerOrdenesTransporte(uint idSucursal, uint idVehiculo, uint idChofer, uint kmInicial, uint kmFinal, DateTime salidaInicial,
            DateTime salidaFinal, DateTime retornoInicial, DateTime retornoFinal, StatusOrdenTransporte status, uint pagina, uint registros)
        {
            // KmInicial >= @kmInicial is always applied, and 0 lets every order through. kmFinal 0
            // drops its bound, and the date bounds work as in Peticiones.
            return new OrdenesTransporte(Db.Query<OrdenTransporte>("SELECT * FROM OrdenTransporte WHERE (@idSucursal = 0 OR IdSucursal = @idSucursal) "
                + "AND (@idVehiculo = 0 OR IdVehiculo = @idVehiculo) AND (@idChofer = 0 OR IdChofer = @idChofer) AND KmInicial >= @kmInicial AND (@kmFinal = 0 OR KmFinal <= @kmFinal) "
                + "AND (@sd IS NULL OR FechaSalida >= @sd) AND (@sh IS NULL OR FechaSalida < @sh) AND (@rd IS NULL OR FechaRetorno >= @rd) AND (@rh IS NULL OR FechaRetorno < @rh) "
                + "AND (@status = 0 OR Status = @status) ORDER BY Id", new { idSucursal, idVehiculo, idChofer, kmInicial, kmFinal, status, sd = Db.Dia(salidaInicial),
                    sh = Db.Dia(salidaFinal, 1), rd = Db.Dia(retornoInicial), rh = Db.Dia(retornoFinal, 1) }, pagina, registros));
        }

        static bool Guardar(IDbConnection cn, IDbTransaction tx, OrdenTransporte o)
        {
            // A stored order can change only while Pendiente, checked under lock. Saving always
            // leaves it Pendiente, so its status cannot be moved through this path.
            if (o.Id != 0 && Estado(cn, tx, o.Id) != StatusOrdenTransporte.Pendiente) return false;
            o.Status = StatusOrdenTransporte.Pendiente;
            return Db.Save(o, "OrdenTransporte", cn, tx);
        }

        public static bool GuardarOrdenTransporte(OrdenTransporte registro)
        {
            return registro != null && Db.InTransaction((cn, tx) => Guardar(cn, tx, registro));
        }

        /// <summary>Frees its deliveries; only while it is Pendiente.</summary>
        public static bool CancelarOrdenTransporte(uint id)
        {
            // The status changes only if it was Pendiente, and then all of the order's links are
            // cancelled. The deliveries stay active, and since EnOrden counts only active links
            // they can go on another order.
            return Db.InTransaction((cn, tx) => cn.Execute("UPDATE OrdenTransporte SET Status = @oCancelada WHERE Id = @id AND Status = @oPendiente", Args(new { id }), tx) > 0
                && cn.Execute("UPDATE EntregaOrden SET Status = @Cancelado WHERE IdOrdenTransporte = @id", Args(new { id }), tx) >= 0);
        }

        /// <summary>A delivery no order carries, of a processed request or a sale to deliver; or a new one (Id 0) of a sale.</summary>
        static bool Asignar(IDbConnection cn, IDbTransaction tx, uint idOrden, Entrega e)
        {
            if (e.Id == 0)
            {
                // PorEntregar runs on the same transaction, so new deliveries added earlier in it
                // already reduce the amount owed. Example: with 5 owed, a first new delivery of 3
                // passes and a second of 3 is refused, since only 2 remain. Any origin other than
                // a sale finds nothing and fails.
                var falta = e.Origen == TipoOrigenEntrega.Venta ? PorEntregar(cn, tx, e.IdOrigen).FirstOrDefault(p => p.IdArticulo == e.IdArticulo) : null;
                if (falta == null || e.Cantidad == 0 || e.Cantidad > falta.Cantidad) return false;
                // A supplying branch of 0 falls back to the sale's branch; the type and
                // description always come from the sale.
                e.IdSucursal = e.IdSucursal == 0 ? falta.IdSucursal : e.IdSucursal;
                e.Tipo = falta.Tipo;
                e.Descripcion = falta.Descripcion;
                e.IdVenta = e.IdSucursalSolicita = e.IdExistenciaFisica = 0;
                e.Fecha = DateTime.Now;
                e.Status = Status.Activo;
                if (!Db.Save(e, "Entrega", cn, tx)) return false;
            }
            else if ((e = cn.QueryFirstOrDefault<Entrega>("SELECT * FROM Entrega e WHERE e.Id = @Id AND e.Status = @Activo AND NOT EXISTS (" + EnOrden + ") AND (e.Origen = @venta "
                + "AND EXISTS (SELECT 1 FROM Venta v WHERE v.Id = e.IdOrigen AND v.Status = @porEntregar) OR e.Origen = @traslado AND EXISTS (SELECT 1 FROM Peticion p "
                + "WHERE p.Id = e.IdOrigen AND p.Status = @pProcesada)) FOR UPDATE", Args(new { e.Id }), tx)) == null)
                return false;
            // For an existing delivery, the stored row is locked and replaces the caller's object,
            // so only its Id is used. It must be active, on no order, and come from a sale
            // awaiting delivery or a processed request. The link copies origin, article and
            // quantity from the delivery.
            return cn.Execute("INSERT INTO EntregaOrden (IdOrdenTransporte, IdEntrega, Origen, IdOrigen, IdArticulo, Cantidad, Status) VALUES (@idOrden, @Id, @Origen, "
                + "@IdOrigen, @IdArticulo, @Cantidad, @Activo)", Args(new { idOrden, e.Id, e.Origen, e.IdOrigen, e.IdArticulo, e.Cantidad }), tx) > 0;
        }

        /// <summary>All or none, on a pending order (stored first when new).</summary>
        public static bool AsignarEntregasOrdenTransporte(OrdenTransporte orden, Entregas entregas)
        {
            // A null or empty list is rejected at once. A new order is saved in the same
            // transaction, and an existing one must be pending. All stops at the first delivery
            // Asignar refuses, and the whole call then returns false.
            if (orden == null || entregas == null || entregas.Count == 0 || !Db.InTransaction((cn, tx) =>
                (orden.Id == 0 ? Guardar(cn, tx, orden) : Estado(cn, tx, orden.Id) == StatusOrdenTransporte.Pendiente) && entregas.All(e => Asignar(cn, tx, orden.Id, e))))
                return false;
            return Actual(orden);
        }

        public static bool DesasignarEntregasOrdenTransporte(uint idOrden, Entregas entregas)
        {
            // A null list becomes no ids, which cancels nothing and returns false. The call
            // succeeds when at least one active link of the pending order is cancelled; Ids not on
            // the order are ignored.
            var ids = (entregas ?? new Entregas()).Select(e => e.Id).ToArray();
            return Db.InTransaction((cn, tx) => Estado(cn, tx, idOrden) == StatusOrdenTransporte.Pendiente && cn.Execute("UPDATE EntregaOrden SET Status = @Cancelado "
                + "WHERE IdOrdenTransporte = @idOrden AND IdEntrega IN @ids AND Status = @Activo", Args(new { idOrden, ids }), tx) > 0);
        }

        /// <summary>Delivery idEntrega of the pending order is taken instead from the branches of entregas (same units in all).</summary>
        public static EntregasOrigen CambiarOrigenEntregasPorOrdenTransporte(uint idOrden, uint idEntrega, Entregas entregas)
        {
            return entregas != null && Db.InTransaction((cn, tx) =>
            {
                // The delivery is read and locked through its active link to this order, so a
                // delivery of another order is not found.
                var e = cn.QueryFirstOrDefault<Entrega>("SELECT e.* FROM Entrega e JOIN EntregaOrden l ON l.IdEntrega = e.Id WHERE e.Id = @idEntrega AND l.IdOrdenTransporte = @idOrden "
                    + "AND l.Status = @Activo FOR UPDATE", Args(new { idEntrega, idOrden }), tx);
                // The new quantities are summed as long so large uint values cannot overflow, and
                // the sum must equal the original. Example: 10 units from branch 2 may become 4
                // from branch 2 and 6 from branch 5, but not 4 and 5.
                if (Estado(cn, tx, idOrden) != StatusOrdenTransporte.Pendiente || e == null || entregas.Sum(n => (long)n.Cantidad) != e.Cantidad) return false;
                // The original delivery and all its links are cancelled before the parts are
                // created; the row counts are not checked.
                cn.Execute("UPDATE Entrega SET Status = @Cancelado WHERE Id = @idEntrega; UPDATE EntregaOrden SET Status = @Cancelado WHERE IdEntrega = @idEntrega",
                    Args(new { idEntrega }), tx);
                // Entries with 0 units are skipped. Each part copies the original's source,
                // article and receiving branch, and must name a supplying branch. It is saved,
                // then linked through Asignar's existing-delivery path, which rechecks the sale or
                // request status.
                return entregas.Where(n => n.Cantidad > 0).All(n =>
                {
                    var parte = new Entrega { Origen = e.Origen, IdOrigen = e.IdOrigen, IdArticulo = e.IdArticulo, Descripcion = e.Descripcion, Tipo = e.Tipo,
                        IdSucursalSolicita = e.IdSucursalSolicita, IdSucursal = n.IdSucursal, Cantidad = n.Cantidad, Fecha = DateTime.Now, Status = Status.Activo };
                    return parte.IdSucursal != 0 && Db.Save(parte, "Entrega", cn, tx) && Asignar(cn, tx, idOrden, parte);
                });
            }) ? EntregasDeOrden(idOrden) : null;
        }

        /// <summary>An applied physical movement of the delivery's goods (and for a transfer its available one); its Id.</summary>
        static uint Mover(Entrega e, uint idSucursal, uint idReferencia, TipoMovimiento movimiento)
        {
            // A transfer's movement points back to the request; a sale's points back to the sale.
            var traslado = e.Origen == TipoOrigenEntrega.TrasladoSinCosto;
            var origen = traslado ? TipoOrigenFisico.Peticion : TipoOrigenFisico.Venta;
            // The movement is described by the delivery Id. idReferencia holds the other branch:
            // the receiving one on the way out, the supplying one on the way in.
            var fisica = new ExistenciaFisica { IdArticulo = e.IdArticulo, IdSucursal = idSucursal, IdReferencia = idReferencia, Origen = origen, IdOrigen = e.IdOrigen,
                Movimiento = movimiento, Cantidad = e.Cantidad, Descripcion = "Entrega " + e.Id };
            // Returns 0 when the movement cannot be saved; otherwise the movement is applied at
            // once.
            if (!BMAlmacenes.GuardarExistenciaFisica(fisica)) return 0;
            BMAlmacenes.AplicarExistenciaFisica(fisica.Id);
            // Only transfers also record a movement of available stock.
            if (traslado)
                BMAlmacenes.GuardarExistenciaDisponible(new ExistenciaDisponible { IdArticulo = e.IdArticulo, IdSucursal = idSucursal, Origen = origen, IdOrigen = e.IdOrigen,
                    Movimiento = movimiento, Cantidad = e.Cantidad });
            return fisica.Id;
        }

        /// <summary>The goods leave their branches, which must have them (a sale took its available units when processed).</summary>
        public static bool ProcesarOrdenTransporte(OrdenTransporte registro)
        {
            // The stored order is reloaded so its deliveries come from the database, not from
            // registro. It must be pending and carry at least one delivery, and each branch must
            // hold enough physical stock for the total it sends of each article. Example:
            // deliveries of 3 and 4 of one article from one branch need at least 7 there.
            var orden = registro == null ? null : ObtenerOrdenTransporte(registro.Id);
            if (orden?.Status != StatusOrdenTransporte.Pendiente || orden.Entregas.Count == 0 || orden.Entregas.GroupBy(e => new { e.IdSucursal, e.IdArticulo })
                .Any(g => g.Sum(e => (long)e.Cantidad) > BMAlmacenes.ObtenerExistenciaFisica(g.Key.IdSucursal, g.Key.IdArticulo)))
                return false;
            // Only KmInicial and FechaSalida are taken from registro. The UPDATE is guarded by
            // Pendiente, so a second concurrent call returns false.
            registro.FechaSalida = DateTime.Now;
            if (Db.Execute("UPDATE OrdenTransporte SET Status = @oProcesada, KmInicial = @KmInicial, FechaSalida = @FechaSalida WHERE Id = @Id AND Status = @oPendiente",
                Args(new { registro.Id, registro.KmInicial, registro.FechaSalida })) == 0)
                return false;
            // After the status change, and outside a transaction, each delivery leaves its
            // supplying branch toward the requesting one. Each delivery keeps the Id of its
            // outgoing movement, or 0 if the movement could not be saved.
            foreach (var e in orden.Entregas)
                Db.Execute("UPDATE Entrega SET IdExistenciaFisica = @salida WHERE Id = @Id", new { salida = Mover(e, e.IdSucursal, e.IdSucursalSolicita, TipoMovimiento.Salida), e.Id });
            return Actual(registro);
        }

        /// <summary>The deliveries are dated: a sale's become its delivered units, transfers enter the branch that asked.</summary>
        public static bool FinalizarOrdenTransporte(OrdenTransporte registro)
        {
            var orden = registro == null ? null : ObtenerOrdenTransporte(registro.Id);
            if (orden?.Status != StatusOrdenTransporte.Procesada) return false;
            registro.FechaRetorno = DateTime.Now;
            // Sale deliveries are kept apart because they also update the sale lines. Example: a
            // line owing 5 with deliveries of 3 and 2 takes both, and the second sees exactly 2
            // left.
            var ventas = orden.Entregas.Where(e => e.Origen == TipoOrigenEntrega.Venta).ToList();
            // All of this runs in one transaction. The order is finalized if still Procesada, and
            // every delivery is dated. A sale delivery gets IdVenta set to its sale, which removes
            // it from PorEntregar's pending sum now that Entregados counts it. Dapper runs the
            // DetalleVenta statement once per sale delivery, only while the line still owes that
            // much. Each sale involved then goes through BMVentas.Estado, and a false result fails
            // the whole step.
            if (!Db.InTransaction((cn, tx) => cn.Execute("UPDATE OrdenTransporte SET Status = @oFinalizada, KmFinal = @KmFinal, FechaRetorno = @FechaRetorno WHERE Id = @Id "
                + "AND Status = @oProcesada", Args(new { registro.Id, registro.KmFinal, registro.FechaRetorno }), tx) > 0
                && cn.Execute("UPDATE Entrega SET Fecha = NOW(), IdVenta = IF(Origen = @venta, IdOrigen, 0) WHERE Id IN @ids", Args(new { ids = orden.Entregas.Select(e => e.Id).ToArray() }), tx) >= 0
                && cn.Execute("UPDATE DetalleVenta SET Entregados = Entregados + @Cantidad WHERE IdVenta = @IdOrigen AND IdArticulo = @IdArticulo "
                    + "AND Cantidad - Cancelados - Entregados >= @Cantidad", ventas, tx) >= 0
                && ventas.Select(e => e.IdOrigen).Distinct().All(id => BMVentas.Estado(cn, tx, id))))
                return false;
            // After the transaction, each transfer enters the requesting branch with the supplying
            // branch as reference, adding to both physical and available stock.
            foreach (var e in orden.Entregas.Where(e => e.Origen == TipoOrigenEntrega.TrasladoSinCosto))
                Mover(e, e.IdSucursalSolicita, e.IdSucursal, TipoMovimiento.Entrada);
            return Actual(registro);
        }
        #endregion
    }
}
