/*
 * Manages the life of an expense. It is recorded, then authorized, then processed, and finally
 * proven, and it carries its proofs, their concepts and each concept's spread across branches.
 * Every state change is a conditional UPDATE or a status check under a row lock inside
 * Db.InTransaction, so a call only succeeds from the status it expects. The helper Args binds the
 * status constants by name for the SQL text. Once an expense is proven, the gap between Importe
 * and the provable total becomes a refund, which is later applied with a payment method or
 * reverted to processed.
 */
using System;
using System.Data;
using System.Linq;
using Dapper;
using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary
{
    /// <summary>Expenses: recorded, authorized, proven with invoices, processed, proven (leaving a refund); spreads across branches.</summary>
    public static class BMGastos
    {
        static DynamicParameters Args(object args = null)
        {
            var p = new DynamicParameters(args);
            p.AddDynamicParams(new { capturado = StatusGasto.Capturado, autorizado = StatusGasto.Autorizado, procesado = StatusGasto.Procesado, comprobado = StatusGasto.Comprobado,
                cancelado = StatusGasto.Cancelado, procesada = StatusDevolucion.Procesada, aplicada = StatusDevolucion.Aplicada, activo = Status.Activo, ingreso = TipoComprobanteProveedor.Ingreso });
            return p;
        }

        /// <summary>Whether the expense (locked) has one of the statuses.</summary>
        static bool En(IDbConnection cn, IDbTransaction tx, uint id, params StatusGasto[] status)
        {
            // FOR UPDATE keeps the expense row locked until the surrounding transaction ends, so
            // the status cannot change between this check and the writes that follow. A missing
            // expense yields the enum's default value, which matches only if that value was passed
            // in.
            return status.Contains(cn.ExecuteScalar<StatusGasto>("SELECT Status FROM Gasto WHERE Id = @id FOR UPDATE", new { id }, tx));
        }

        public static Gasto ObtenerGastoPorId(uint id)
        {
            return Db.PorId<Gasto>("Gasto", id);
        }

        /// <summary>Fills registro with its expense and proofs.</summary>
        public static bool ObtenerGastoPorId(Gasto registro)
        {
            // The copy is loaded fresh and its proofs are attached before Db.Copiar writes it back
            // into the caller's object. This is why ProcesarGasto can hand the refreshed state
            // back through registro.
            var g = registro == null ? null : ObtenerGastoPorId(registro.Id);
            if (g == null) return false;
            g.Comprobaciones = ObtenerComprobacionesPorGasto(g.Id);
            Db.Copiar(g, registro);
            return true;
        }

        /// <summary>Expenses whose period meets fechaInicio-fechaFin (0 / Todos: any).</summary>
        public static GastosComprobante ObtenerGastos(DateTime fechaInicio, DateTime fechaFin, uint idAutoriza, uint idSede, uint folioInicial, uint folioFinal,
            OrigenGasto origen, StatusGasto status, uint pagina, uint registros)
        {
            return ObtenerGastosPorProcesoStatusPagos(TipoOperacion.Ninguna, fechaInicio, fechaFin, idAutoriza, idSede, folioInicial, folioFinal, origen, status, false,
                StatusDevolucion.Todos, pagina, registros);
        }

        /// <summary>To authorize: processed expenses (by default); to apply: with a Procesada refund (by default); proceso: with a refund.</summary>
        public static GastosComprobante ObtenerGastosPorProcesoStatusPagos(TipoOperacion operacion, DateTime fechaInicio, DateTime fechaFin, uint idAutoriza, uint idSede,
            uint folioInicial, uint folioFinal, OrigenGasto origen, StatusGasto status, bool proceso, StatusDevolucion statusDevolucion, uint pagina, uint registros)
        {
            // Each operation only changes a default. A status given explicitly by the caller is
            // left as it is.
            if (operacion == TipoOperacion.AutorizarDevolucion && status == StatusGasto.Todos) status = StatusGasto.Procesado;
            if (operacion == TipoOperacion.AplicarDevoluciones && statusDevolucion == StatusDevolucion.Todos) statusDevolucion = StatusDevolucion.Procesada;
            var p = new DynamicParameters(new { statusDevolucion });
            // The period clauses select expenses that overlap the range, ending on or after
            // fechaInicio and starting before Db.Hasta(fechaFin). The refund EXISTS clause is
            // added only when proceso is set or a refund status is chosen. Inside it, a
            // statusDevolucion of zero lets any refund satisfy the clause.
            return new GastosComprobante(Db.Query<Gasto>("SELECT g.* FROM Gasto g" + Db.Filtro(p, "g.FechaFin >= {0}", fechaInicio, "g.FechaInicio < {0}", Db.Hasta(fechaFin),
                "g.IdAutoriza = {0}", idAutoriza, "g.IdSede = {0}", idSede, "g.Id >= {0}", folioInicial, "g.Id <= {0}", folioFinal, "g.Origen = {0}", origen, "g.Status = {0}", status)
                + (proceso || statusDevolucion != StatusDevolucion.Todos ? " AND EXISTS (SELECT 1 FROM Devolucion d WHERE d.IdGasto = g.Id AND (@statusDevolucion = 0 "
                + "OR d.Status = @statusDevolucion))" : "") + " ORDER BY g.Id", p, pagina, registros));
        }

        /// <summary>A new expense (of the signed-in employee by default), or one still recorded.</summary>
        public static bool GuardarGasto(Gasto registro)
        {
            // Both Comprobado and Status are reset here, so a caller cannot save an expense as
            // already proven or authorized.
            if (registro == null || registro.Importe <= 0) return false;
            if (registro.IdPersonal == 0) registro.IdPersonal = BMPersonal.ObtenerIdEmpleadoEnSesion();
            if (registro.FechaInicio == DateTime.MinValue) registro.FechaInicio = DateTime.Today;
            // With both dates empty, the period becomes today to today. The check that follows
            // rejects an end date before the start date without opening a transaction.
            if (registro.FechaFin == DateTime.MinValue) registro.FechaFin = registro.FechaInicio;
            registro.Comprobado = 0;
            registro.Status = StatusGasto.Capturado;
            // An existing expense may only be overwritten while it is still Capturado, and the
            // lock from En holds until the save finishes.
            return registro.FechaFin >= registro.FechaInicio
                && Db.InTransaction((cn, tx) => (registro.Id == 0 || En(cn, tx, registro.Id, StatusGasto.Capturado)) && Db.Save(registro, "Gasto", cn, tx));
        }

        /// <summary>The recorded expense pays these free active installations (only these).</summary>
        public static bool VincularInstalaciones(uint idGasto, Instalaciones instalaciones)
        {
            // Distinct keeps a repeated id from inflating the count that the final update has to
            // reach.
            var ids = instalaciones.Select(i => i.Id).Distinct().ToArray();
            // Every link to this expense is cleared first, so the result is exactly the list
            // given, and an empty list unlinks all. The second update must touch one row per id.
            // An installation that is missing, inactive or already paid by another expense makes
            // the result false.
            return Db.InTransaction((cn, tx) => En(cn, tx, idGasto, StatusGasto.Capturado)
                && cn.Execute("UPDATE Instalacion SET IdGasto = 0 WHERE IdGasto = @idGasto", new { idGasto }, tx) >= 0
                && (ids.Length == 0 || cn.Execute("UPDATE Instalacion SET IdGasto = @idGasto WHERE Id IN @ids AND IdGasto = 0 AND Status = @activo", Args(new { idGasto, ids }), tx) == ids.Length));
        }

        public static Instalaciones ObtenerInstalacionesPorGasto(uint id)
        {
            return new Instalaciones(Db.Query<Instalacion>("SELECT * FROM Instalacion WHERE IdGasto = @id ORDER BY Id", new { id }));
        }

        public static bool AutorizarGastos(uint[] ids)
        {
            // Duplicates are removed so that the rows-affected count can be compared with the
            // number of ids.
            ids = ids?.Distinct().ToArray();
            // Every id must be Capturado. One missing or already authorized expense makes the
            // count fall short and the result false.
            return ids?.Length > 0 && Db.InTransaction((cn, tx) =>
                cn.Execute("UPDATE Gasto SET Status = @autorizado WHERE Id IN @ids AND Status = @capturado", Args(new { ids }), tx) == ids.Length);
        }

        /// <summary>Hands in the proof of an authorized expense; registro is filled again.</summary>
        public static bool ProcesarGasto(Gasto registro)
        {
            // The update only succeeds from Autorizado. After it, registro is reloaded with the
            // new status and its proofs.
            return registro != null && Db.Execute("UPDATE Gasto SET Status = @procesado WHERE Id = @Id AND Status = @autorizado", Args(new { registro.Id })) > 0
                && ObtenerGastoPorId(registro);
        }

        /// <summary>Cancels an expense not yet processed, freeing its invoices and installations.</summary>
        public static Gasto Cancelar(uint id)
        {
            // The expense must be Capturado or Autorizado. In one batch, its invoices and
            // installations are released so they can be assigned again.
            Db.InTransaction((cn, tx) => En(cn, tx, id, StatusGasto.Capturado, StatusGasto.Autorizado) && cn.Execute("UPDATE Gasto SET Status = @cancelado WHERE Id = @id; "
                + "UPDATE ComprobanteProveedor SET IdGasto = 0 WHERE IdGasto = @id; UPDATE Instalacion SET IdGasto = 0 WHERE IdGasto = @id", Args(new { id }), tx) > 0);
            // The expense is reloaded whether or not the cancellation happened, so callers read
            // the result from its Status.
            return ObtenerGastoPorId(id);
        }

        /// <summary>Comprobado: the provable concepts' sum; what differs from Importe is a refund.</summary>
        public static bool ComprobarGasto(uint id)
        {
            // The first statement sets Comprobado to the sum of provable concepts across all the
            // expense's proofs. The INSERT then reads that new value. For example, Importe 1000
            // with 850 provable gives a Procesada refund of 150, and 1100 provable gives -100.
            // When the two amounts are equal, no refund row is written.
            return Db.InTransaction((cn, tx) => En(cn, tx, id, StatusGasto.Procesado) && cn.Execute("UPDATE Gasto SET Status = @comprobado, Comprobado = "
                + "(SELECT COALESCE(SUM(c.Importe), 0) FROM ConceptoComprobacion c JOIN Comprobacion p ON p.Id = c.IdComprobacion WHERE p.IdGasto = @id AND c.Comprobable) WHERE Id = @id; "
                + "INSERT INTO Devolucion (IdGasto, Fecha, Importe, Status) SELECT Id, NOW(), Importe - Comprobado, @procesada FROM Gasto WHERE Id = @id AND Importe <> Comprobado",
                Args(new { id }), tx) > 0);
        }

        /// <summary>
        /// Two queries load the matching proofs and then all their concepts, grouped by proof. A
        /// proof without concepts gets an empty collection, because the lookup returns an empty
        /// sequence for a missing key.
        /// </summary>
        static Comprobaciones Comprobaciones(string condicion, object args)
        {
            var lista = Db.Query<Comprobacion>("SELECT * FROM Comprobacion WHERE " + condicion + " ORDER BY Id", args);
            var conceptos = Db.Query<ConceptoComprobacion>("SELECT * FROM ConceptoComprobacion WHERE IdComprobacion IN @ids ORDER BY Id",
                new { ids = lista.Select(c => c.Id).ToArray() }).ToLookup(x => x.IdComprobacion);
            foreach (var c in lista) c.Conceptos = new ConceptosComprobacion(conceptos[c.Id]);
            return new Comprobaciones(lista);
        }

        public static Comprobaciones ObtenerComprobacionesPorGasto(uint idGasto)
        {
            return Comprobaciones("IdGasto = @idGasto", new { idGasto });
        }

        public static Comprobaciones ObtenerComprobacionesPorFactura(uint idFactura)
        {
            return Comprobaciones("IdFactura = @idFactura", new { idFactura });
        }

        const string Total = "UPDATE Comprobacion SET Importe = (SELECT COALESCE(SUM(Importe), 0) FROM ConceptoComprobacion WHERE IdComprobacion = @id) WHERE Id = @id";

        /// <summary>A proof of an authorized expense with its concepts, by an invoice assigned to the expense (or none); spreads follow.</summary>
        public static bool GuardarComprobacionGasto(Gasto gasto, Comprobacion comprobacion)
        {
            return gasto != null && comprobacion != null && Db.InTransaction((cn, tx) =>
            {
                // The expense must be Autorizado and locked. An existing proof must already belong
                // to this expense, and any invoice must be one assigned to it through
                // AsignarFacturas.
                if (!En(cn, tx, gasto.Id, StatusGasto.Autorizado) || comprobacion.Id != 0 && cn.ExecuteScalar<uint>("SELECT IdGasto FROM Comprobacion WHERE Id = @Id", comprobacion, tx) != gasto.Id
                    || comprobacion.IdFactura != 0 && cn.ExecuteScalar<uint>("SELECT IdGasto FROM ComprobanteProveedor WHERE Id = @IdFactura", comprobacion, tx) != gasto.Id) return false;
                comprobacion.IdGasto = gasto.Id;
                if (comprobacion.Fecha == DateTime.MinValue) comprobacion.Fecha = DateTime.Now;
                Db.Save(comprobacion, "Comprobacion", cn, tx);
                // A null concept list saves the proof alone.
                foreach (var c in comprobacion.Conceptos ?? new ConceptosComprobacion())
                {
                    // A concept id taken from another proof rejects the whole save. Each saved
                    // concept then has its spread recalculated against its new amount.
                    if (c.Id != 0 && cn.ExecuteScalar<uint>("SELECT IdComprobacion FROM ConceptoComprobacion WHERE Id = @Id", c, tx) != comprobacion.Id) return false;
                    c.IdComprobacion = comprobacion.Id;
                    Db.Save(c, "ConceptoComprobacion", cn, tx);
                    ActualizarProrrateo(c.Id, cn, tx);
                }
                // The proof total is rebuilt from the database and read back, so
                // comprobacion.Importe reflects every concept, including any not sent in this
                // call.
                comprobacion.Importe = cn.ExecuteScalar<decimal>(Total + "; SELECT Importe FROM Comprobacion WHERE Id = @id", new { id = comprobacion.Id }, tx);
                return true;
            });
        }

        /// <summary>Removes a non-provable concept of an authorized expense; the proof, or null.</summary>
        public static Comprobacion EliminarNoComprobable(uint idConcepto)
        {
            // The id is kept outside the lambda so that the proof can be reloaded after the
            // transaction returns.
            uint id = 0;
            return Db.InTransaction((cn, tx) =>
            {
                // Only a non-provable concept of an Autorizado expense qualifies. Anything else
                // leaves id at 0.
                id = cn.ExecuteScalar<uint>("SELECT c.IdComprobacion FROM ConceptoComprobacion c JOIN Comprobacion p ON p.Id = c.IdComprobacion JOIN Gasto g ON g.Id = p.IdGasto "
                    + "WHERE c.Id = @idConcepto AND NOT c.Comprobable AND g.Status = @autorizado FOR UPDATE", Args(new { idConcepto }), tx);
                if (id == 0) return false;
                // The spreads go first, then the concept, and then Total recomputes the proof
                // amount using @id.
                return cn.Execute("DELETE FROM Prorrateo WHERE IdConcepto = @idConcepto; DELETE FROM ConceptoComprobacion WHERE Id = @idConcepto; " + Total, new { idConcepto, id }, tx) > 0;
            }) ? Comprobaciones("Id = @id", new { id }).FirstOrDefault() : null;
        }

        /// <summary>Assigns free active supplier invoices to an authorized expense, all or none.</summary>
        public static bool AsignarFacturas(Gasto gasto, uint[] ids)
        {
            ids = ids?.Distinct().ToArray();
            // IdGasto IN (0, @Id) lets invoices already on this expense be sent again and still
            // count. Each id must be an active income invoice not tied to a purchase, or the count
            // falls short.
            return gasto != null && ids?.Length > 0 && Db.InTransaction((cn, tx) => En(cn, tx, gasto.Id, StatusGasto.Autorizado)
                && cn.Execute("UPDATE ComprobanteProveedor SET IdGasto = @Id WHERE Id IN @ids AND IdGasto IN (0, @Id) AND IdCompra = 0 AND Tipo = @ingreso AND Status = @activo",
                    Args(new { gasto.Id, ids }), tx) == ids.Length);
        }

        public static ComprobantesProveedor ObtenerFacturasAsignadasPorGasto(uint id)
        {
            return new ComprobantesProveedor(Db.Query<ComprobanteProveedor>("SELECT * FROM ComprobanteProveedor WHERE IdGasto = @id ORDER BY Fecha, Id", new { id }));
        }

        /// <summary>Frees an invoice of an authorized expense that no proof uses.</summary>
        public static bool DesasignarFactura(ComprobanteProveedor registro)
        {
            // The JOIN limits the release to invoices whose expense is Autorizado. The NOT EXISTS
            // keeps an invoice that a proof still references.
            return registro != null && Db.Execute("UPDATE ComprobanteProveedor c JOIN Gasto g ON g.Id = c.IdGasto SET c.IdGasto = 0 WHERE c.Id = @Id AND g.Status = @autorizado "
                + "AND NOT EXISTS (SELECT 1 FROM Comprobacion p WHERE p.IdFactura = c.Id)", Args(new { registro.Id })) > 0;
        }

        const string DeComprobacion = "SELECT p.* FROM Prorrateo p JOIN ConceptoComprobacion c ON c.Id = p.IdConcepto WHERE c.IdComprobacion = @id ORDER BY p.IdConcepto, p.Id";

        public static Prorrateos ObtenerProrrateosPorComprobacion(uint id)
        {
            return new Prorrateos(Db.Query<Prorrateo>(DeComprobacion, new { id }));
        }

        /// <summary>Each concept's new spread: one row a branch, shares making 100. The (last) proof's spreads, or null.</summary>
        public static Prorrateos AplicarProrrateos(Prorrateos registros)
        {
            Prorrateos r = null;
            // Each concept is checked separately. Its shares must add up to 100, each share must
            // be positive with a non-zero branch, and no branch may repeat, for example 60 and 40
            // on two branches. All stops at the first group that fails. After the rows are
            // replaced, amounts come from ActualizarProrrateo, so r holds the proofs' spreads of
            // the last group.
            return registros?.Count > 0 && Db.InTransaction((cn, tx) => registros.GroupBy(x => x.IdConcepto).All(c =>
                c.Sum(x => x.Porcentaje) == 100 && c.All(x => x.Porcentaje > 0 && x.IdSucursal != 0) && c.Select(x => x.IdSucursal).Distinct().Count() == c.Count()
                && cn.Execute("DELETE FROM Prorrateo WHERE IdConcepto = @Key", new { c.Key }, tx) >= 0
                && cn.Execute("INSERT INTO Prorrateo (IdConcepto, IdSucursal, Porcentaje) VALUES (@IdConcepto, @IdSucursal, @Porcentaje)", c, tx) > 0
                && (r = ActualizarProrrateo(c.Key, cn, tx)) != null)) ? r : null;
        }

        /// <summary>The branches left take the removed one's share.</summary>
        public static Prorrateos EliminarSucursalProrrateo(uint idProrrateo)
        {
            Prorrateos r = null;
            return Db.InTransaction((cn, tx) =>
            {
                // The spread row is locked, and its concept is kept for the recalculation after
                // the delete.
                var idConcepto = cn.ExecuteScalar<uint>("SELECT IdConcepto FROM Prorrateo WHERE Id = @idProrrateo FOR UPDATE", new { idProrrateo }, tx);
                // The shares left are scaled back to 100. For example, 50/30/20 with the 20
                // removed becomes 62.5 and 37.5.
                return idConcepto != 0 && cn.Execute("DELETE FROM Prorrateo WHERE Id = @idProrrateo", new { idProrrateo }, tx) > 0 && (r = ActualizarProrrateo(idConcepto, cn, tx)) != null;
            }) ? r : null;
        }

        /// <summary>Spreads the concept's amount in proportion to the shares (made 100; the last takes the rounding); cn null: own transaction.</summary>
        public static Prorrateos ActualizarProrrateo(uint idConcepto, IDbConnection cn, IDbTransaction tx)
        {
            Prorrateos r = null;
            // Without a connection, it calls itself inside its own transaction and returns the
            // result only if that call produced one.
            if (cn == null) return Db.InTransaction((c, t) => (r = ActualizarProrrateo(idConcepto, c, t)) != null) ? r : null;
            var concepto = cn.QueryFirstOrDefault<ConceptoComprobacion>("SELECT * FROM ConceptoComprobacion WHERE Id = @idConcepto", new { idConcepto }, tx);
            if (concepto == null) return null;
            var filas = cn.Query<Prorrateo>("SELECT * FROM Prorrateo WHERE IdConcepto = @idConcepto ORDER BY Id FOR UPDATE", new { idConcepto }, tx).ToList();
            // Shares are normalized against their own sum. porcentaje and importe count down what
            // remains so that the last row absorbs the rounding. For example, shares 1/1/1 on 100
            // give 33.33, 33.33 and 33.34, both as percentage and as amount. A concept with no
            // rows saves nothing.
            decimal total = filas.Sum(f => f.Porcentaje), porcentaje = 100, importe = concepto.Importe;
            foreach (var f in filas)
            {
                // Rows are compared by reference, so only the final object in the list counts as
                // last.
                var ultimo = f == filas.Last();
                f.Porcentaje = ultimo ? porcentaje : Math.Round(f.Porcentaje * 100 / total, 2);
                f.Importe = ultimo ? importe : Math.Round(concepto.Importe * f.Porcentaje / 100, 2);
                porcentaje -= f.Porcentaje;
                importe -= f.Importe;
                Db.Save(f, "Prorrateo", cn, tx);
            }
            // The whole proof's spreads are returned, not just this concept's, read within the
            // same transaction.
            return new Prorrateos(cn.Query<Prorrateo>(DeComprobacion, new { id = concepto.IdComprobacion }, tx));
        }

        public static Devoluciones ObtenerDevolucionesPorGasto(uint idGasto)
        {
            return new Devoluciones(Db.Query<Devolucion>("SELECT * FROM Devolucion WHERE IdGasto = @idGasto ORDER BY Id", new { idGasto }));
        }

        static Devolucion Devolucion(uint id)
        {
            return Db.PorId<Devolucion>("Devolucion", id);
        }

        /// <summary>Pays a refund whole with a payment method.</summary>
        public static Devolucion AplicarDevolucion(uint id, uint idMetodo, decimal importe, string cheque)
        {
            // The amount passed must equal the stored one, so a refund is only paid whole. The
            // payment method must exist and the refund must be Procesada. If any condition fails,
            // nothing changes and the unchanged refund is returned.
            Db.Execute("UPDATE Devolucion SET Status = @aplicada, IdMetodo = @idMetodo, Cheque = @cheque, FechaAplicacion = NOW() WHERE Id = @id AND Status = @procesada "
                + "AND Importe = @importe AND EXISTS (SELECT 1 FROM MetodoPago WHERE Id = @idMetodo)", Args(new { id, idMetodo, importe, cheque }));
            return Devolucion(id);
        }

        public static Devolucion DesaplicarDevolucion(uint id)
        {
            // Only an applied refund goes back to Procesada, with its payment data cleared.
            Db.Execute("UPDATE Devolucion SET Status = @procesada, IdMetodo = 0, Cheque = NULL, FechaAplicacion = NULL WHERE Id = @id AND Status = @aplicada", Args(new { id }));
            return Devolucion(id);
        }

        public static CentrosCosto ObtenerCentrosPorIdPersonal()
        {
            // Only active cost centers linked to the signed-in employee are returned.
            return new CentrosCosto(Db.Query<CentroCosto>("SELECT c.* FROM CentroCosto c JOIN CentroCostoPersonal p ON p.IdCentroCosto = c.Id WHERE p.IdPersonal = @id "
                + "AND c.Status = @activo ORDER BY c.Nombre", Args(new { id = BMPersonal.ObtenerIdEmpleadoEnSesion() })));
        }
    }
}
