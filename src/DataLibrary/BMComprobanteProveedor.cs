/*
 * Reads supplier CFDIs and manages the credit-note requests they settle. Each CFDI's free balance
 * is computed in SQL from its Total less its SolicitudCFDI applications, and only pending requests
 * may be edited, cancelled or have CFDIs applied. Writes run inside Db.InTransaction and lock the
 * rows they depend on with FOR UPDATE, checking each state before changing it. Processing a
 * request turns its lines into supplier payments and assigns its CFDIs to the purchase; Desaplicar
 * reverses that. Its three statements must run in their written order, because the last one
 * changes the status the first two select on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using Nyx.DataLibrary.Common;
using Nyx.DataLibrary.Data;
using Nyx.Entities;

namespace Nyx.DataLibrary
{
    /// <summary>Supplier CFDIs and the credit-note requests that they settle.</summary>
    public static class BMComprobanteProveedor
    {
        /// <summary>CFDIs with their balance: the total less what is applied to requests.</summary>
        const string Cfdis = "SELECT c.*, c.Total - COALESCE((SELECT SUM(a.Importe) FROM SolicitudCFDI a WHERE a.IdComprobante = c.Id), 0) AS Saldo FROM ComprobanteProveedor c";

        static DynamicParameters Args(object args = null)
        {
            var p = new DynamicParameters(args);
            p.AddDynamicParams(new { activo = Status.Activo, egreso = TipoComprobanteProveedor.Egreso, pendiente = StatusSolicitudNC.Pendiente, procesada = StatusSolicitudNC.Procesada,
                cancelada = StatusSolicitudNC.Cancelada, cancelado = StatusPagoProveedor.Cancelado });
            return p;
        }

        /// <summary>
        /// condicion is appended after the output of Db.Filtro, so it must begin with AND or
        /// HAVING. The order by date and then Id keeps CFDIs with the same date in a stable order.
        /// </summary>
        static ComprobantesProveedor Comprobantes(string condicion, params object[] filtro)
        {
            var p = Args();
            return new ComprobantesProveedor(Db.Query<ComprobanteProveedor>(Cfdis + Db.Filtro(p, filtro) + condicion + " ORDER BY c.Fecha, c.Id", p));
        }

        #region Comprobantes
        public static ComprobantesProveedor ObtenerComprobantesProveedorPorCompra(uint idCompra)
        {
            return Comprobantes("", "c.IdCompra = {0}", idCompra);
        }

        public static ComprobantesProveedor ObtenerNotasCreditoPorCompra(uint idCompra)
        {
            // The filter to egreso CFDIs runs in memory over every CFDI of the purchase, not in
            // SQL.
            return new ComprobantesProveedor(ObtenerComprobantesProveedorPorCompra(idCompra).Where(c => c.Tipo == TipoComprobanteProveedor.Egreso));
        }

        public static ComprobantesProveedorC ComprobantesProveedorObtenerportipoyfecha(DateTime fechaInicial, DateTime fechaFinal, TipoComprobanteProveedor tipo)
        {
            // The end bound is exclusive: c.Fecha must be less than what Db.Hasta returns for
            // fechaFinal.
            return new ComprobantesProveedorC(Comprobantes("", "c.Fecha >= {0}", fechaInicial, "c.Fecha < {0}", Db.Hasta(fechaFinal), "c.Tipo = {0}", tipo));
        }

        public static ComprobantesProveedor ObtenerComprobantesProveedor(uint idCompra, string emisor, DateTime fechaInicial, DateTime fechaFinal, string serie, string folio, string uuid,
            string relacionado, string moneda, string version, Status status, TipoComprobanteProveedor tipo, uint folioInicial, uint folioFinal, uint pagina, uint registros)
        {
            var p = new DynamicParameters();
            // Unlike the other queries, this one uses a plain DynamicParameters, so its SQL can
            // refer only to the values that Db.Filtro adds to p.
            return new ComprobantesProveedor(Db.Query<ComprobanteProveedor>(Cfdis + Db.Filtro(p, "c.IdCompra = {0}", idCompra, "c.Emisor = {0}", emisor, "c.Fecha >= {0}", fechaInicial,
                "c.Fecha < {0}", Db.Hasta(fechaFinal), "c.Serie = {0}", serie, "c.Folio = {0}", folio, "c.UUID = {0}", uuid, "c.Relacionado = {0}", relacionado, "c.Moneda = {0}", moneda,
                "c.Version = {0}", version, "c.Status = {0}", status, "c.Tipo = {0}", tipo, "c.Id >= {0}", folioInicial, "c.Id <= {0}", folioFinal) + " ORDER BY c.Fecha, c.Id", p, pagina, registros));
        }

        /// <summary>The active CFDIs of the supplier (by id, or by RFC) and kind not assigned to a purchase.</summary>
        public static ComprobantesProveedor ObtenerComprobantesParaAsignar(uint idProveedor, string rfc, TipoComprobanteProveedor tipo)
        {
            // Besides IdCompra, IdGasto must also be 0, so a CFDI already assigned to an expense
            // is excluded as well.
            return Comprobantes(" AND c.IdCompra = 0 AND c.IdGasto = 0 AND c.Status = @activo", "c.IdProveedor = {0}", idProveedor, "c.Emisor = {0}", rfc, "c.Tipo = {0}", tipo);
        }

        public static ComprobantesProveedor ObtenerComprobantesParaAsignarDOS(uint idProveedor, string rfc, TipoComprobanteProveedor tipo)
        {
            return ObtenerComprobantesParaAsignar(idProveedor, rfc, tipo);
        }

        /// <summary>The active CFDIs of the kind with a balance still free to apply to requests.</summary>
        public static ComprobantesProveedor ObtenerComprobantesParaAsignarNc(TipoComprobanteProveedor tipo)
        {
            // The filter uses HAVING because the computed Saldo alias cannot be referenced in a
            // WHERE clause. A CFDI whose applications already cover its Total is left out.
            return Comprobantes(" AND c.Status = @activo HAVING Saldo > 0", "c.Tipo = {0}", tipo);
        }

        public static ComprobanteProveedorCopySol2 CFDIbus(uint idComprobante)
        {
            var c = Db.First<ComprobanteProveedorCopySol2>(Cfdis + " WHERE c.Id = @idComprobante", new { idComprobante });
            // The applications listed are the ones of this CFDI only, in every request. The
            // request and supplier filters are 0, and the page and size are 0.
            if (c != null) c.Solicitudes = consultaCFDI(0, 0, idComprobante, 0, 0);
            return c;
        }
        #endregion

        #region Solicitudes
        /// <summary>
        /// Cancelled lines do not count toward the total. A request whose lines are all cancelled,
        /// or that has no lines, gets 0 through COALESCE.
        /// </summary>
        const string TotalSolicitud = "UPDATE SolicitudNotaCredito SET Importe = (SELECT COALESCE(SUM(Importe), 0) FROM SolicitudNCDetalle WHERE IdSolicitud = @id AND Status <> @cancelada) WHERE Id = @id";

        public static SolicitudNotaCredito ObtenerSolicitudNCPorId(uint id)
        {
            var s = Db.PorId<SolicitudNotaCredito>("SolicitudNotaCredito", id);
            // The lines are loaded with no status filter, so cancelled lines are included.
            if (s != null) s.Detalle = new SolicitudesNCDetalle(Db.Query<SolicitudNCDetalle>("SELECT * FROM SolicitudNCDetalle WHERE IdSolicitud = @id ORDER BY Id", new { id }));
            return s;
        }

        /// <summary>
        /// It reads through the caller's connection and transaction, so it sees changes that
        /// transaction has not committed yet.
        /// </summary>
        static SolicitudesNotasCreditokeep Solicitudes(IDbConnection cn, IDbTransaction tx, uint[] ids)
        {
            return new SolicitudesNotasCreditokeep(cn.Query<SolicitudNotaCreditoKeep>("SELECT * FROM SolicitudNotaCredito WHERE Id IN @ids ORDER BY Id", new { ids }, tx));
        }

        public static SolicitudesNotasCreditokeepPDF ObtenerSolicitudesNC(DateTime fechaInicial, DateTime fechaFinal, DateTime fechaEntregaInicial, DateTime fechaEntregaFinal, uint idOrigen,
            uint idOrden, string factura, string serie, string folio, uint idProveedor, string referencia, string observaciones, decimal porcentajeImpuesto, TipoOrigenFisico origen,
            StatusSolicitudNC status, uint folioInicial, uint folioFinal, uint pagina, uint registros)
        {
            var p = new DynamicParameters();
            return new SolicitudesNotasCreditokeepPDF(Db.Query<SolicitudNotaCreditoKeep>("SELECT * FROM SolicitudNotaCredito" + Db.Filtro(p, "Fecha >= {0}", fechaInicial,
                "Fecha < {0}", Db.Hasta(fechaFinal), "FechaEntrega >= {0}", fechaEntregaInicial, "FechaEntrega < {0}", Db.Hasta(fechaEntregaFinal), "IdOrigen = {0}", idOrigen,
                "IdOrden = {0}", idOrden, "Factura = {0}", factura, "Serie = {0}", serie, "Folio = {0}", folio, "IdProveedor = {0}", idProveedor, "Referencia = {0}", referencia,
                "Observaciones LIKE CONCAT('%', {0}, '%')", observaciones, "PorcentajeImpuesto = {0}", porcentajeImpuesto, "Origen = {0}", origen, "Status = {0}", status,
                "Id >= {0}", folioInicial, "Id <= {0}", folioFinal) + " ORDER BY Id DESC", p, pagina, registros));
        }

        static bool Pendiente(IDbConnection cn, IDbTransaction tx, uint id)
        {
            // FOR UPDATE locks the request row until the transaction ends. A concurrent cancel or
            // process therefore waits, and cannot change the status between this check and the
            // writes that follow it.
            return cn.ExecuteScalar<int>("SELECT COUNT(*) FROM SolicitudNotaCredito WHERE Id = @id AND Status = @pendiente FOR UPDATE", Args(new { id }), tx) > 0;
        }

        /// <summary>
        /// Saves each line under request id and, after all lines are saved, recomputes the request
        /// total from its lines. A line that already exists (non-zero Id) but belongs to another
        /// request stops the loop with false. The lines saved before it are not undone here.
        /// </summary>
        static bool Guardar(IDbConnection cn, IDbTransaction tx, uint id, IEnumerable<SolicitudNCDetalle> lineas)
        {
            foreach (var d in lineas)
            {
                if (d.Id != 0 && cn.ExecuteScalar<uint>("SELECT IdSolicitud FROM SolicitudNCDetalle WHERE Id = @Id", d, tx) != id) return false;
                d.IdSolicitud = id;
                // Every saved line is reset to pending, including a line that was cancelled
                // before.
                d.Status = StatusSolicitudNC.Pendiente;
                Db.Save(d, "SolicitudNCDetalle", cn, tx);
            }
            return cn.Execute(TotalSolicitud, Args(new { id }), tx) > 0;
        }

        /// <summary>Only a pending request changes; its total comes from its lines.</summary>
        public static bool GuardarSolicitudNotaCredito(SolicitudNotaCredito registro, SolicitudesNCDetalle detalle)
        {
            return registro != null && Db.InTransaction((cn, tx) =>
            {
                // A new request (Id 0) skips the check. An existing request must still be pending,
                // and its row is locked from this point on.
                if (registro.Id != 0 && !Pendiente(cn, tx, registro.Id)) return false;
                registro.Status = StatusSolicitudNC.Pendiente;
                if (registro.Fecha == DateTime.MinValue) registro.Fecha = DateTime.Now;
                // A null detalle becomes an empty list, so Guardar still runs the total update
                // even when no line is given.
                if (!Db.Save(registro, "SolicitudNotaCredito", cn, tx) || !Guardar(cn, tx, registro.Id, detalle ?? new SolicitudesNCDetalle())) return false;
                // Reads back the total that the SQL computed, so the caller's object matches the
                // stored Importe.
                registro.Importe = cn.ExecuteScalar<decimal>("SELECT Importe FROM SolicitudNotaCredito WHERE Id = @Id", registro, tx);
                return true;
            });
        }

        public static bool GuardarDetalleSolicitud(SolicitudNotaCredito solicitud, SolicitudNCDetalle detalle)
        {
            // A request with no Id is first saved by its own call and transaction, which gives it
            // an Id. The line is then added in a second transaction, after checking again that the
            // request is pending.
            return solicitud != null && detalle != null && (solicitud.Id != 0 || GuardarSolicitudNotaCredito(solicitud, null))
                && Db.InTransaction((cn, tx) => Pendiente(cn, tx, solicitud.Id) && Guardar(cn, tx, solicitud.Id, new[] { detalle }));
        }

        /// <summary>Cancels a pending request; the CFDIs applied to it are free again.</summary>
        public static bool CancelarSolicitud(uint id)
        {
            // Deleting the request's applications first is what raises the Saldo of those CFDIs
            // again. The request's lines keep their status.
            return Db.InTransaction((cn, tx) => Pendiente(cn, tx, id)
                && cn.Execute("DELETE FROM SolicitudCFDI WHERE IdSolicitud = @id; UPDATE SolicitudNotaCredito SET Status = @cancelada WHERE Id = @id", Args(new { id }), tx) > 0);
        }

        public static bool CancelarDetalleSolicitud(uint id)
        {
            return Db.InTransaction((cn, tx) =>
            {
                var d = cn.QueryFirstOrDefault<SolicitudNCDetalle>("SELECT * FROM SolicitudNCDetalle WHERE Id = @id AND Status <> @cancelada", Args(new { id }), tx);
                // The line must not be cancelled already, and its request must be pending. The
                // request total is then recomputed without that line.
                return d != null && Pendiente(cn, tx, d.IdSolicitud) && cn.Execute("UPDATE SolicitudNCDetalle SET Status = @cancelada WHERE Id = @Id", Args(new { d.Id }), tx)
                    + cn.Execute(TotalSolicitud, Args(new { id = d.IdSolicitud }), tx) > 0;
            });
        }

        /// <summary>Each line becomes a paid credit-note payment of its processed purchase (else the request's); its CFDIs go to that purchase.</summary>
        public static bool ProcesarSolicitudNC(SolicitudNotaCredito registro, uint idMetodoPago)
        {
            // The whole result is false unless the request is pending, has at least one line that
            // is not cancelled, and every line produces a payment.
            var ok = registro != null && Db.InTransaction((cn, tx) =>
            {
                var s = cn.QueryFirstOrDefault<SolicitudNotaCredito>("SELECT * FROM SolicitudNotaCredito WHERE Id = @Id AND Status = @pendiente FOR UPDATE", Args(new { registro.Id }), tx);
                var lineas = cn.Query<SolicitudNCDetalle>("SELECT * FROM SolicitudNCDetalle WHERE IdSolicitud = @Id AND Status <> @cancelada", Args(new { registro.Id }), tx).ToList();
                // INSERT ... SELECT adds a row only when the purchase exists with processed
                // status. A line whose purchase is missing or not processed inserts 0 rows, which
                // makes All false. A line with IdCompra 0 is paid against the request's IdOrigen.
                return s != null && lineas.Count > 0 && lineas.All(d => cn.Execute("INSERT INTO PagoProveedor (IdCompra, IdProveedor, Importe, FechaProgramada, FechaPago, IdMetodoPago, "
                    + "IdSolicitud, IdDetalleSolicitud, Tipo, Status) SELECT Id, IdProveedor, @Importe, NOW(), NOW(), @idMetodoPago, @IdSolicitud, @Id, @tipo, @autorizado FROM Compra "
                    + "WHERE Id = @compra AND Status = @comprada", new { d.Importe, idMetodoPago, d.IdSolicitud, d.Id, compra = d.IdCompra == 0 ? s.IdOrigen : d.IdCompra,
                        tipo = TipoPagoProveedor.NotaCredito, autorizado = StatusPagoProveedor.Autorizado, comprada = StatusCompra.Procesada }, tx) > 0)
                    && cn.Execute("UPDATE ComprobanteProveedor SET IdCompra = @IdOrigen WHERE IdCompra = 0 AND Tipo = @egreso AND Id IN (SELECT IdComprobante FROM SolicitudCFDI "
                        + "WHERE IdSolicitud = @Id); UPDATE SolicitudNotaCredito SET Status = @procesada WHERE Id = @Id", Args(new { s.IdOrigen, s.Id }), tx) > 0;
            });
            // The caller's object is updated only after the transaction reports success.
            if (ok) registro.Status = StatusSolicitudNC.Procesada;
            return ok;
        }

        /// <summary>Cancels the payments that processing the requests applied and frees the CFDIs it gave their purchase that no other processed request or active payment uses; they are pending again.</summary>
        public static SolicitudesNotasCreditokeep DesaplicarPagosChequess(uint[] ids, IDbConnection cn, IDbTransaction tx)
        {
            SolicitudesNotasCreditokeep r = null;
            // An empty or null list returns an empty collection without touching the database.
            if (ids == null || ids.Length == 0) return new SolicitudesNotasCreditokeep();
            if (cn == null)
            {
                // With no connection given, the method calls itself inside a new transaction. The
                // lambda is true whenever r was built, because Solicitudes always returns a
                // collection.
                Db.InTransaction((c, t) => (r = DesaplicarPagosChequess(ids, c, t)) != null);
                return r;
            }
            Desaplicar(cn, tx, ids);
            return Solicitudes(cn, tx, ids);
        }

        /// <summary>
        /// All three statements select processed requests only. The status change to pending
        /// therefore has to come last: run earlier, it would stop the CFDIs from being freed and
        /// the payments from being cancelled.
        /// </summary>
        static void Desaplicar(IDbConnection cn, IDbTransaction tx, uint[] ids)
        {
            // A CFDI goes back to IdCompra 0 only if three things hold. It still belongs to the
            // request's origin purchase, no other processed request outside ids applies it, and no
            // payment that is not cancelled refers to it through IdNota.
            cn.Execute("UPDATE ComprobanteProveedor c JOIN SolicitudCFDI a ON a.IdComprobante = c.Id JOIN SolicitudNotaCredito s ON s.Id = a.IdSolicitud SET c.IdCompra = 0 "
                + "WHERE s.Id IN @ids AND s.Status = @procesada AND c.Tipo = @egreso AND c.IdCompra = s.IdOrigen AND NOT EXISTS (SELECT 1 FROM SolicitudCFDI b JOIN SolicitudNotaCredito o "
                + "ON o.Id = b.IdSolicitud WHERE b.IdComprobante = c.Id AND o.Status = @procesada AND o.Id NOT IN @ids) AND NOT EXISTS (SELECT 1 FROM PagoProveedor g "
                + "WHERE g.IdNota = c.Id AND g.Status <> @cancelado); "
                + "UPDATE PagoProveedor SET Status = @cancelado, FechaCancelacion = NOW() WHERE Status <> @cancelado AND IdSolicitud IN "
                + "(SELECT Id FROM SolicitudNotaCredito WHERE Id IN @ids AND Status = @procesada); UPDATE SolicitudNotaCredito SET Status = @pendiente WHERE Id IN @ids AND Status = @procesada",
                Args(new { ids }), tx);
        }

        /// <summary>
        /// Applies the CFDIs in order to what the pending requests lack: each with its balance, but cfdiultimo with
        /// montoaenviardecfdi; all of montoasolventar must be taken. The requests, or null.
        /// </summary>
        public static SolicitudesNotasCreditokeep GuardarSolicitudNotaCreditoDOS(uint[] idComprobantes, uint[] idSolicitudes, decimal montodeotrosidscfdi, decimal montoaenviardecfdi,
            decimal montoasolventar, uint cfdiultimo)
        {
            // r is set inside the transaction. It is returned only when the lambda succeeds;
            // otherwise the method returns null.
            SolicitudesNotasCreditokeep r = null;
            // The two amounts the screen sends must add up exactly to montoasolventar before any
            // query runs.
            return idComprobantes?.Length > 0 && idSolicitudes?.Length > 0 && montodeotrosidscfdi + montoaenviardecfdi == montoasolventar && Db.InTransaction((cn, tx) =>
            {
                // The CFDIs are locked and ordered by Id. The amounts are therefore consumed in Id
                // order, not in the order of idComprobantes.
                var cfdis = cn.Query<ComprobanteProveedor>(Cfdis + " WHERE c.Id IN @idComprobantes AND c.Status = @activo AND c.Tipo = @egreso ORDER BY c.Id FOR UPDATE",
                    Args(new { idComprobantes }), tx).ToList();
                // Importe is reused to hold what each pending request still lacks: its total less
                // what is already applied to it.
                var faltan = cn.Query<SolicitudNotaCredito>("SELECT s.Id, s.Importe - COALESCE((SELECT SUM(a.Importe) FROM SolicitudCFDI a WHERE a.IdSolicitud = s.Id), 0) AS Importe "
                    + "FROM SolicitudNotaCredito s WHERE s.Id IN @idSolicitudes AND s.Status = @pendiente ORDER BY s.Id FOR UPDATE", Args(new { idSolicitudes }), tx).ToList();
                // da holds how much each CFDI gives. It is the CFDI's full Saldo, except for
                // cfdiultimo, which gives montoaenviardecfdi. When cfdiultimo is not among the
                // CFDIs, all of them give their full Saldo.
                var da = cfdis.Select(c => c.Id == cfdiultimo ? montoaenviardecfdi : c.Saldo).ToArray();
                // Rejects the call when any id is not an active egreso CFDI or a pending request,
                // when a duplicate id makes the counts differ, when the amounts do not add up to
                // montoasolventar, or when any CFDI would give 0, less, or more than its Saldo.
                if (cfdis.Count != idComprobantes.Distinct().Count() || faltan.Count != idSolicitudes.Distinct().Count() || da.Sum() != montoasolventar
                    || cfdis.Where((c, i) => da[i] <= 0 || da[i] > c.Saldo).Any()) return false;
                var k = 0;
                // Example: da is [100, 30] and two requests lack 80 and 60. The first request
                // takes 80 from CFDI 0, leaving 20. The second takes 20 from CFDI 0 and then 30
                // from CFDI 1, so it still lacks 10. Both entries of da reach 0, and the call
                // succeeds.
                foreach (var s in faltan)
                    for (var falta = s.Importe; falta > 0 && k < da.Length; k += da[k] == 0 ? 1 : 0)
                    {
                        var importe = Math.Min(falta, da[k]);
                        cn.Execute("INSERT INTO SolicitudCFDI (IdSolicitud, IdComprobante, Importe) VALUES (@Id, @c, @importe)", new { s.Id, c = cfdis[k].Id, importe }, tx);
                        falta -= importe;
                        da[k] -= importe;
                    }
                r = Solicitudes(cn, tx, idSolicitudes);
                // The call fails if the requests cannot absorb every amount given, that is, when
                // some entry of da is above 0.
                return da.All(x => x == 0);
            }) ? r : null;
        }

        /// <summary>Takes the CFDIs off the requests not processed (unapplied first when desunir), which frees their balance.</summary>
        static SolicitudesNotasCreditokeep Quitar(uint[] idSolicitudes, IEnumerable<uint> idComprobantes, bool desunir)
        {
            // r starts empty, so a call with no requests or no CFDIs returns an empty collection
            // and runs no SQL.
            var r = new SolicitudesNotasCreditokeep();
            var ids = idComprobantes.ToArray();
            if (idSolicitudes?.Length > 0 && ids.Length > 0)
                Db.InTransaction((cn, tx) =>
                {
                    // Desaplicar first returns the processed requests to pending. The delete below
                    // spares processed requests, so without this step their applications would
                    // stay.
                    if (desunir) Desaplicar(cn, tx, idSolicitudes);
                    cn.Execute("DELETE a FROM SolicitudCFDI a JOIN SolicitudNotaCredito s ON s.Id = a.IdSolicitud WHERE a.IdSolicitud IN @idSolicitudes AND a.IdComprobante IN @ids "
                        + "AND s.Status <> @procesada", Args(new { idSolicitudes, ids }), tx);
                    r = Solicitudes(cn, tx, idSolicitudes);
                    return true;
                });
            return r;
        }

        // The status and balances the screens send are not needed: the balances come from the applications left.

        public static SolicitudesNotasCreditokeep BajaCfdiDeSolicitud(uint[] ids, string status, decimal saldo, uint llenarId)
        {
            return Quitar(ids, new[] { llenarId }, false);
        }

        public static SolicitudesNotasCreditokeep BajaCfdiDeSolicitudnormal(uint[] idSolicitudes, uint[] idComprobantes, uint idcfdifijo, decimal saldonocero, decimal saldosicero,
            string estatus)
        {
            // Every CFDI given is removed except idcfdifijo. A null list removes nothing.
            return Quitar(idSolicitudes, (idComprobantes ?? new uint[0]).Where(id => id != idcfdifijo), false);
        }

        public static SolicitudesNotasCreditokeep BajaCfdiDeSolicitudDESUNIRFACTURAS(uint[] ids, string status, decimal saldo, uint llenarId)
        {
            return Quitar(ids, new[] { llenarId }, true);
        }

        public static SolicitudesNotasCreditokeep BajaCfdiDeSolicitudnormalDESUNIRFACTURAS(uint[] idSolicitudes, uint[] idComprobantes, uint idcfdifijo, decimal saldonocero,
            decimal saldosicero, string estatus)
        {
            return Quitar(idSolicitudes, (idComprobantes ?? new uint[0]).Where(id => id != idcfdifijo), true);
        }
        #endregion

        #region Aplicaciones de CFDI
        /// <summary>
        /// Joining the request lets callers filter by s.IdProveedor. condicion is appended after
        /// the output of Db.Filtro.
        /// </summary>
        static SolicitudCFDIS Aplicaciones(string condicion, uint pagina, uint registros, params object[] filtro)
        {
            var p = new DynamicParameters();
            return new SolicitudCFDIS(Db.Query<SolicitudCFDI>("SELECT a.* FROM SolicitudCFDI a JOIN SolicitudNotaCredito s ON s.Id = a.IdSolicitud" + Db.Filtro(p, filtro) + condicion
                + " ORDER BY a.Id", p, pagina, registros));
        }

        static SolicitudLammarrowsTotal2 Total(uint pagina, uint registros, string columna, uint id)
        {
            // The count and the total come from the list fetched with pagina and registros set to
            // 0. The page is then cut from that same list in memory.
            var todas = Aplicaciones("", 0, 0, columna + " = {0}", id);
            // Pages start at 1. For example, pagina 3 with registros 10 skips 20 rows and takes
            // 10. If either value is 0, every row fetched is returned.
            return new SolicitudLammarrowsTotal2 { Registros = todas.Count, Total = todas.Sum(a => a.Importe),
                Filas = pagina > 0 && registros > 0 ? new SolicitudCFDIS(todas.Skip((int)((pagina - 1) * registros)).Take((int)registros)) : todas };
        }

        public static SolicitudLammarrowsTotal2 consultadesolicitud(uint idSolicitud, uint pagina, uint registros)
        {
            return Total(pagina, registros, "a.IdSolicitud", idSolicitud);
        }

        public static SolicitudLammarrowsTotal2 consultadeltotalrowsCFDI(uint idComprobante, uint pagina, uint registros)
        {
            return Total(pagina, registros, "a.IdComprobante", idComprobante);
        }

        public static SolicitudCFDIS consultaCFDI(uint idSolicitud, uint idProveedor, uint idComprobante, uint pagina, uint registros)
        {
            return Aplicaciones("", pagina, registros, "a.IdSolicitud = {0}", idSolicitud, "s.IdProveedor = {0}", idProveedor, "a.IdComprobante = {0}", idComprobante);
        }

        /// <summary>The applications of the requests settled by more than one CFDI.</summary>
        public static SolicitudCFDIS consultasolocitudquetienevariasCFDI(uint idSolicitud, uint idProveedor, uint pagina, uint registros)
        {
            // The subquery counts distinct CFDIs over all applications, regardless of the filters.
            // A request settled by two CFDIs is therefore listed even when the filter keeps only
            // one of its rows.
            return Aplicaciones(" AND a.IdSolicitud IN (SELECT IdSolicitud FROM SolicitudCFDI GROUP BY IdSolicitud HAVING COUNT(DISTINCT IdComprobante) > 1)", pagina, registros,
                "a.IdSolicitud = {0}", idSolicitud, "s.IdProveedor = {0}", idProveedor);
        }
        #endregion

        /// <summary>
        /// Passes the call through to DAComprobanteProveedor, as do the two methods below.
        /// </summary>
        public static GenPdf2s GenReportedos(uint id)
        {
            return DAComprobanteProveedor.GenReportedos(id);
        }

        public static AntesGenPdf2s AntesGenReportedosidcom(uint id)
        {
            return DAComprobanteProveedor.AntesGenReportedosidcom(id);
        }

        public static GenPdf2s GenReportedosidcom(uint id)
        {
            return DAComprobanteProveedor.GenReportedosidcom(id);
        }
    }
}
