/*
 * Reads and updates lender credits and the records around them. These records are the credits of
 * sales, counter-receipts to the lender, the lender's cessions of sales, the credits customers
 * then owe, balances in their favour, and the paper archive of warehouses, shelves, boxes and
 * envelopes. Paperwork moves from invoiced (or rejected) to received. Only received credits with
 * no counter-receipt can join a new counter-receipt, and a cession marks the credit ceded. A
 * balance in favour pays a standing customer credit through a Pago and can be unapplied until that
 * Pago goes into a counter-receipt. Multi-row changes run in Db.InTransaction or as single SQL
 * statements, with fixed status values supplied by Args.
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
    /// Lender credits: the credits of sales and their paperwork, counter-receipts to the lender, the lender's cessions, credit customers,
    /// balances in their favour, the paper archive (warehouses, shelves, boxes, envelopes).
    /// </summary>
    public static partial class BMCreditoReal
    {
        /// <summary>
        /// The table names are shared by the lookups, saves and cancels below.
        /// </summary>
        const string TCredito = "CreditoRealVenta", TContrarecibo = "CreditoRealContrarecibo", TSaldo = "CreditoRealSaldoAFavor",
            TAlmacen = "CreditoRealAlmacen", TAnaquel = "CreditoRealAnaquel", TCaja = "CreditoRealCaja", TSobre = "CreditoRealSobre";

        static DynamicParameters Args(object args = null)
        {
            var p = new DynamicParameters(args);
            // These constants become named parameters such as @crRecibido and @pPagado. Logical.Si
            // becomes @Si, after the member's name.
            p.AddDynamicParams(new { crFacturado = StatusCreditoReal.Facturado, crRecibido = StatusCreditoReal.Recibido, crRechazado = StatusCreditoReal.Rechazado,
                crCedido = StatusCreditoReal.Cedido, sActivo = StatusCreditoRealSaldoAFavor.Activo, sCancelado = StatusCreditoRealSaldoAFavor.Cancelado,
                sAplicado = StatusCreditoRealSaldoAFavor.Aplicado, vigente = StatusPagoCredito.Vigente, pPagado = StatusPago.Pagado, pEspera = StatusPago.EnEspera,
                pCancelado = StatusPago.Cancelado, Logical.Si });
            return p;
        }

        static string Like(string texto)
        {
            // Wraps the text for a contains match, so "lo" becomes "%lo%". Null or empty text
            // gives null.
            return string.IsNullOrEmpty(texto) ? null : "%" + texto + "%";
        }

        static CreditoRealVentas Creditos(string condicion, object args, uint pagina = 0, uint registros = 0)
        {
            // condicion is placed after WHERE, and args are merged with the constants from Args,
            // so conditions can use @crRecibido and the like. With no page or size given, 0 is
            // passed for both.
            return new CreditoRealVentas(Db.Query<CreditoRealVenta>("SELECT * FROM CreditoRealVenta WHERE " + condicion + " ORDER BY Id", Args(args), pagina, registros));
        }

        /// <summary>The latest credit (by Id) that meets condicion, or null.</summary>
        static CreditoRealVenta Ultimo(string condicion, object args)
        {
            return Db.First<CreditoRealVenta>("SELECT * FROM CreditoRealVenta WHERE " + condicion + " ORDER BY Id DESC", Args(args));
        }

        #region Créditos
        public static CreditoRealVenta ObtenerCredito(uint id) { return Db.PorId<CreditoRealVenta>(TCredito, id); }

        public static CreditoRealVenta ObtenerCreditoPorFactura(string serie, uint folio)
        {
            // A repeated invoice resolves to its highest Id. The same applies to the reference and
            // sale lookups below.
            return Ultimo("Serie = @serie AND Folio = @folio", new { serie, folio });
        }

        public static CreditoRealVenta ObtenerInfoCreditoPorReferencia(string referencia)
        {
            return Ultimo("Referencia = @referencia", new { referencia });
        }

        public static CreditoRealVenta ObtenerInfoCreditoPorVenta(uint idVenta)
        {
            return Ultimo("IdVenta = @idVenta", new { idVenta });
        }

        public static CreditoRealVentas ObtenerCreditos(uint idSucursal, uint idPolitica, StatusCreditoReal status, uint pagina, uint registros)
        {
            // Each filter whose value is 0 matches every row through its "= 0 OR" branch. For
            // example, idSucursal 0 with idPolitica 4 lists the credits of policy 4 in all
            // branches.
            return Creditos("(@idSucursal = 0 OR IdSucursal = @idSucursal) AND (@idPolitica = 0 OR IdPolitica = @idPolitica) AND (@status = 0 OR Status = @status)",
                new { idSucursal, idPolitica, status }, pagina, registros);
        }

        public static CreditoRealVentas ObtenerCreditos(uint[] ids)
        {
            // A null array becomes an empty one, which Dapper expands so that no credit matches.
            return Creditos("Id IN @ids", new { ids = ids ?? new uint[0] });
        }

        /// <summary>The prospect's credit with the lender (a standing one first).</summary>
        public static CesionCliente ObtenerCreditoporidprospecto(uint id)
        {
            // Status = @vigente is 1 for standing rows, so sorting it descending puts them first.
            // Among rows of equal standing, the newest Id wins.
            return Db.First<CesionCliente>("SELECT * FROM CesionCliente WHERE IdProspecto = @id ORDER BY Status = @vigente DESC, Id DESC", Args(new { id }));
        }

        public static CreditoRealhistoriacredierp ObtenerCreditoporidprospectohistorico(uint id)
        {
            return Db.First<CreditoRealhistoriacredierp>("SELECT * FROM CreditoRealhistoriacredierp WHERE Idprospecto = @id", new { id });
        }

        /// <summary>Marks the paperwork of the credits not yet in a counter-receipt (of a state in desde) as it now stands, with the remarks.</summary>
        static int Marcar(uint[] ids, StatusCreditoReal status, string desde, string observaciones)
        {
            // desde is inserted into the SQL as a list of parameter names. Credits already in a
            // counter-receipt never change. FechaRecepcion is set to now only when the new status
            // is received; otherwise it keeps its value. The result is the number of rows changed.
            return ids == null || ids.Length == 0 ? 0 : Db.Execute("UPDATE CreditoRealVenta SET Status = @status, Observaciones = @observaciones, FechaRecepcion = "
                + "IF(@status = @crRecibido, NOW(), FechaRecepcion) WHERE Id IN @ids AND IdContrarecibo = 0 AND Status IN (" + desde + ")", Args(new { ids, status, observaciones }));
        }

        /// <summary>Paperwork invoiced, or rejected and sent again, is received.</summary>
        public static bool MarcarCreditoRecibido(uint id, string observaciones)
        {
            return Marcar(new[] { id }, StatusCreditoReal.Recibido, "@crFacturado, @crRechazado", observaciones) > 0;
        }

        public static CreditoRealVentas MarcarCreditosRecibido(uint[] ids, string observaciones)
        {
            // All the requested credits are returned, including those that did not change, so the
            // caller sees their actual status.
            Marcar(ids, StatusCreditoReal.Recibido, "@crFacturado, @crRechazado", observaciones);
            return ObtenerCreditos(ids);
        }

        public static CreditoRealVentas RechazarDocumentos(uint[] ids, string observaciones)
        {
            // Both invoiced and received paperwork can be rejected, as long as it is not yet in a
            // counter-receipt.
            Marcar(ids, StatusCreditoReal.Rechazado, "@crFacturado, @crRecibido", observaciones);
            return ObtenerCreditos(ids);
        }
        #endregion

        #region Contrarecibos
        public static CreditoRealContrarecibo ObtenerContrarecibo(uint id)
        {
            var c = Db.PorId<CreditoRealContrarecibo>(TContrarecibo, id);
            // The credits are the ones linked to this counter-receipt through IdContrarecibo.
            if (c != null) c.Creditos = Creditos("IdContrarecibo = @id", new { id });
            return c;
        }

        public static CreditoRealContrarecibos ObtenerContrarecibos(uint idPolitica, DateTime fechaInicial, DateTime fechaFinal, StatusContrarecibo status)
        {
            var p = new DynamicParameters();
            return new CreditoRealContrarecibos(Db.Query<CreditoRealContrarecibo>("SELECT * FROM CreditoRealContrarecibo" + Db.Filtro(p, "IdPolitica = {0}", idPolitica,
                "Fecha >= {0}", fechaInicial, "Fecha < {0}", Db.Hasta(fechaFinal), "Status = {0}", status) + " ORDER BY Id DESC", p));
        }

        /// <summary>The counter-receipts still to generate: one per policy, of its credits received in the dates and not handed over yet.</summary>
        public static CreditoRealContrarecibos ObtenerContrarecibosPendientes(uint idPolitica, DateTime fechaInicial, DateTime fechaFinal)
        {
            var p = Args();
            // Only credits that are received and not yet handed over count. The conditions
            // appended after the filter begin with AND.
            var creditos = Db.Query<CreditoRealVenta>("SELECT * FROM CreditoRealVenta" + Db.Filtro(p, "IdPolitica = {0}", idPolitica, "FechaRecepcion >= {0}", fechaInicial,
                "FechaRecepcion < {0}", Db.Hasta(fechaFinal)) + " AND Status = @crRecibido AND IdContrarecibo = 0 ORDER BY IdPolitica, Id", p);
            // The grouping runs in memory, and nothing is saved: each result has Id 0. For
            // example, credits of 100 and 250 under policy 3 give one pending counter-receipt of
            // 350.
            return new CreditoRealContrarecibos(creditos.GroupBy(c => c.IdPolitica).Select(g => new CreditoRealContrarecibo { IdPolitica = g.Key,
                Fecha = DateTime.Today, Importe = g.Sum(c => c.Importe), Status = StatusContrarecibo.Pendiente, Creditos = new CreditoRealVentas(g) }));
        }

        /// <summary>A new counter-receipt of the policy (0: any) takes every credit named, received and not handed over yet, and their total.</summary>
        public static bool GenerarContrarecibo(CreditoRealContrarecibo registro, uint[] ids)
        {
            if (registro == null || ids == null || ids.Length == 0) return false;
            // Resetting Id makes every call create a new counter-receipt, even when the caller
            // passes one that is already saved.
            registro.Id = 0;
            registro.Fecha = DateTime.Now;
            registro.CreadoPor = BMPersonal.ObtenerIdEmpleadoEnSesion();
            registro.Status = StatusContrarecibo.Generado;
            // Duplicates are removed so the count check below compares against distinct credits.
            // For example, [5, 5, 7] becomes [5, 7], and exactly 2 rows must change.
            ids = ids.Distinct().ToArray();
            // If any credit named is missing, not received, already handed over, or of another
            // policy, fewer rows change and the result is false. Importe is then summed from the
            // linked credits and written by a second Save. The >= 0 comparison only keeps the
            // assignment inside the chain.
            return Db.InTransaction((cn, tx) => Db.Save(registro, TContrarecibo, cn, tx) && cn.Execute("UPDATE CreditoRealVenta SET IdContrarecibo = @Id WHERE Id IN @ids "
                + "AND Status = @crRecibido AND IdContrarecibo = 0 AND @IdPolitica IN (0, IdPolitica)", Args(new { registro.Id, registro.IdPolitica, ids }), tx) == ids.Length
                && (registro.Importe = cn.ExecuteScalar<decimal>("SELECT SUM(Importe) FROM CreditoRealVenta WHERE IdContrarecibo = @Id", registro, tx)) >= 0
                && Db.Save(registro, TContrarecibo, cn, tx)) && (registro.Creditos = ObtenerCreditos(ids)) != null;
        }
        #endregion

        #region Clientes y cesiones
        public static CesionClientes ObtenerClientes(string solicitud, string nombre)
        {
            var p = new DynamicParameters();
            return new CesionClientes(Db.Query<CesionCliente>("SELECT * FROM CesionCliente" + Db.Filtro(p, "Solicitud = {0}", solicitud, "NombreCliente LIKE {0}", Like(nombre))
                + " ORDER BY NombreCliente, Id", p));
        }

        /// <summary>The sale of the customer's credit (request); 0: none.</summary>
        public static uint ObtenerVenta(uint idSolicitud)
        {
            // Db.First<uint> reads the single IdVenta column of the matching customer credit.
            return Db.First<uint>("SELECT IdVenta FROM CesionCliente WHERE Id = @idSolicitud", new { idSolicitud });
        }

        /// <summary>Finds each row of the lender's file as a credit, by its invoice (Serie and Folio, with or without a dash) or its reference: its sale, customer and reference (the operation).</summary>
        public static void ValidarCesiones(DetallesCesion cesiones)
        {
            foreach (var d in cesiones)
            {
                // Factura's dashes are removed before comparing it with Serie and Folio joined.
                // For example, "A-123" matches Serie "A" with Folio 123. The reference is tried
                // only when it is not empty, and the newest match wins.
                var c = Db.First<DetalleCesion>("SELECT c.IdVenta, v.IdCliente, c.Referencia AS Operacion FROM CreditoRealVenta c JOIN Venta v ON v.Id = c.IdVenta "
                    + "WHERE CONCAT(c.Serie, c.Folio) = REPLACE(@Factura, '-', '') OR (@Referencia <> '' AND c.Referencia = @Referencia) ORDER BY c.Id DESC LIMIT 1", d)
                    ?? new DetalleCesion();
                d.IdVenta = c.IdVenta;
                d.IdCliente = c.IdCliente;
                d.Operacion = c.Operacion;
            }
        }

        public static Cesion ObtenerCesion(uint id, bool detalles)
        {
            var c = Db.PorId<Cesion>("Cesion", id);
            // The rows are loaded only when detalles is true; otherwise Detalles keeps whatever
            // the entity starts with.
            if (c != null && detalles) c.Detalles = new DetallesCesion(Db.Query<DetalleCesion>("SELECT * FROM DetalleCesion WHERE IdCesion = @id ORDER BY Id", new { id }));
            return c;
        }

        public static Cesiones ObtenerCesiones(DateTime fechaInicial, DateTime fechaFinal, uint pagina, uint registros)
        {
            var p = new DynamicParameters();
            return new Cesiones(Db.Query<Cesion>("SELECT * FROM Cesion" + Db.Filtro(p, "Fecha >= {0}", fechaInicial, "Fecha < {0}", Db.Hasta(fechaFinal)) + " ORDER BY Id DESC",
                p, pagina, registros));
        }

        /// <summary>
        /// Keeps the cession with its rows and applies each operation found (a row with its sale): the sale's credit is ceded (once), the lender settles
        /// the sale's scheduled payments, and the customer's credit with the lender opens owing what was ceded.
        /// </summary>
        public static bool AplicarPagosPorOperacion(Cesion cesion)
        {
            // A cession with no rows is rejected before anything is saved.
            if (cesion?.Detalles == null || cesion.Detalles.Count == 0) return false;
            cesion.Fecha = DateTime.Now;
            cesion.CreadoPor = BMPersonal.ObtenerIdEmpleadoEnSesion();
            return Db.InTransaction((cn, tx) => Db.Save(cesion, "Cesion", cn, tx) && cesion.Detalles.All(d =>
            {
                d.IdCesion = cesion.Id;
                d.CreadoPor = cesion.CreadoPor;
                if (d.Status == StatusCreditoRealCesion.Todos) d.Status = StatusCreditoRealCesion.Activo;
                // The row's own properties (IdVenta, Operacion, CreadoPor, NombreCliente, Cedido)
                // become parameters next to the status constants.
                var a = Args(d);
                // A row with no sale is only saved. For a row with a sale, the credit update must
                // change a row, so a sale already ceded fails the whole cession. The INSERT always
                // adds one row, which keeps the second count above 0.
                return Db.Save(d, "DetalleCesion", cn, tx) && (d.IdVenta == 0 || cn.Execute("UPDATE CreditoRealVenta SET Status = @crCedido WHERE IdVenta = @IdVenta AND Status <> @crCedido", a, tx) > 0
                    && cn.Execute("UPDATE Pago SET Status = @pPagado, FechaPago = NOW(), Observaciones = @Operacion, ModificadoPor = @CreadoPor WHERE IdVenta = @IdVenta AND Status = @pEspera; "
                        + "UPDATE Venta SET Cobrada = @Si WHERE Id = @IdVenta; INSERT INTO CesionCliente (IdVenta, Solicitud, NombreCliente, Saldo, Status) "
                        + "VALUES (@IdVenta, @Operacion, @NombreCliente, @Cedido, @vigente)", a, tx) > 0);
            }));
        }
        #endregion

        #region Saldos a favor
        public static CreditoRealSaldoAFavor ObtenerCreditoRealSaldoAFavor(uint id) { return Db.PorId<CreditoRealSaldoAFavor>(TSaldo, id); }

        public static CreditoRealSaldosAFavor ObtenerCreditoRealSaldosAFavor(CreditoRealOrigenSaldoAFavor origen, string razonSocial, DateTime fechaInicial, DateTime fechaFinal,
            StatusCreditoRealSaldoAFavor status, uint pagina, uint registros)
        {
            var p = new DynamicParameters();
            return new CreditoRealSaldosAFavor(Db.Query<CreditoRealSaldoAFavor>("SELECT * FROM CreditoRealSaldoAFavor" + Db.Filtro(p, "Origen = {0}", origen, "RazonSocial LIKE {0}",
                Like(razonSocial), "Fecha >= {0}", fechaInicial, "Fecha < {0}", Db.Hasta(fechaFinal), "Status = {0}", status) + " ORDER BY Id DESC", p, pagina, registros));
        }

        /// <summary>A balance is kept standing (dated now when new); one applied or cancelled no longer changes.</summary>
        public static bool GuardarCreditoRealSaldoAFavor(CreditoRealSaldoAFavor registro)
        {
            // The amount must be positive. An existing balance must still be standing in the
            // database; an Id that is not found reads as null, which is not active, and is
            // rejected.
            if (registro == null || registro.Importe <= 0 || (registro.Id > 0 && ObtenerCreditoRealSaldoAFavor(registro.Id)?.Status != StatusCreditoRealSaldoAFavor.Activo))
                return false;
            if (registro.Fecha == DateTime.MinValue) registro.Fecha = DateTime.Now;
            registro.Status = StatusCreditoRealSaldoAFavor.Activo;
            // The links to a credit and a payment are set only when the balance is applied, never
            // when it is saved.
            registro.IdCredito = registro.IdPago = 0;
            return Db.Save(registro, TSaldo);
        }

        public static bool CancelarCreditoRealSaldoAFavor(uint id, string observaciones)
        {
            // Only a standing balance can be cancelled. Applied or cancelled balances match no
            // row, and the result is false.
            return Db.Execute("UPDATE CreditoRealSaldoAFavor SET Status = @sCancelado, Observaciones = @observaciones WHERE Id = @id AND Status = @sActivo",
                Args(new { id, observaciones })) > 0;
        }

        /// <summary>Pays the customer's standing lender credit with the whole standing balance (a settled lender payment of its sale); null when the credit owes less.</summary>
        public static CreditoRealSaldoAFavor AplicarCreditoRealSaldoAFavor(uint idSaldo, uint idCredito)
        {
            return Db.InTransaction((cn, tx) =>
            {
                var a = Args(new { idSaldo, idCredito });
                // Both rows are locked, so two balances cannot be applied against the same
                // credit's Saldo at once.
                var s = cn.QueryFirstOrDefault<CreditoRealSaldoAFavor>("SELECT * FROM CreditoRealSaldoAFavor WHERE Id = @idSaldo AND Status = @sActivo FOR UPDATE", a, tx);
                var c = cn.QueryFirstOrDefault<CesionCliente>("SELECT * FROM CesionCliente WHERE Id = @idCredito AND Status = @vigente FOR UPDATE", a, tx);
                // The whole balance must fit within what the credit owes. For example, a credit
                // owing 500 takes a balance of 200 and is left owing 300; a balance of 600 is
                // refused.
                if (s == null || c == null || c.Saldo < s.Importe) return false;
                // The customer is read from the sale, so the payment belongs to the sale's
                // customer.
                var p = new Pago { IdVenta = c.IdVenta, IdCliente = cn.ExecuteScalar<uint>("SELECT IdCliente FROM Venta WHERE Id = @IdVenta", c, tx), Tipo = TipoPago.CREDITOREAL,
                    Importe = s.Importe, FechaPago = DateTime.Now, FechaProgramada = DateTime.Now, Status = StatusPago.Pagado, ModificadoPor = BMPersonal.ObtenerIdEmpleadoEnSesion() };
                // p.Id is read after Save, so the balance links to the payment just created.
                return Db.Save(p, "Pago", cn, tx) && cn.Execute("UPDATE CesionCliente SET Saldo = Saldo - @Importe WHERE Id = @IdCredito; UPDATE CreditoRealSaldoAFavor SET "
                    + "Status = @sAplicado, IdCredito = @IdCredito, IdPago = @IdPago WHERE Id = @Id", Args(new { s.Importe, IdCredito = c.Id, IdPago = p.Id, s.Id }), tx) > 0;
            }) ? ObtenerCreditoRealSaldoAFavor(idSaldo) : null;
        }

        /// <summary>Undoes a balance's payment not handed to the lender yet (no counter-receipt): cancelled, owed again by the credit, the balance standing again.</summary>
        public static bool DesaplicarCreditoRealSaldoAFavor(uint idPago)
        {
            // All three rows change in one multi-table UPDATE, so the payment, the credit and the
            // balance change together or not at all. The payment must be paid and have no
            // counter-receipt, and the balance must be applied.
            return Db.Execute("UPDATE Pago p JOIN CreditoRealSaldoAFavor s ON s.IdPago = p.Id JOIN CesionCliente c ON c.Id = s.IdCredito SET p.Status = @pCancelado, "
                + "c.Saldo = c.Saldo + s.Importe, s.Status = @sActivo, s.IdPago = 0, s.IdCredito = 0 WHERE p.Id = @idPago AND p.Status = @pPagado AND p.IdContrarecibo = 0 "
                + "AND s.Status = @sAplicado", Args(new { idPago })) > 0;
        }
        #endregion

        #region Archivo
        /// <summary>The archive's records in the place idPadre (0: any) named like nombre, of the status (Todos: any), by name.</summary>
        static List<T> Archivo<T>(string tabla, string padre, uint idPadre, string nombre, Status status, uint pagina, uint registros)
        {
            // padre is a column name inserted into the SQL. Warehouses pass "Id" with 0, since
            // they sit in no other place.
            var p = new DynamicParameters();
            return Db.Query<T>("SELECT * FROM " + tabla + Db.Filtro(p, padre + " = {0}", idPadre, "Nombre LIKE {0}", Like(nombre), "Status = {0}", status) + " ORDER BY Nombre, Id",
                p, pagina, registros);
        }

        public static CreditoRealAlmacen ObtenerAlmacen(uint id) { return Db.PorId<CreditoRealAlmacen>(TAlmacen, id); }

        public static CreditoRealAlmacenes ObtenerAlmacenes(string nombre, Status status, uint pagina, uint registros)
        {
            return new CreditoRealAlmacenes(Archivo<CreditoRealAlmacen>(TAlmacen, "Id", 0, nombre, status, pagina, registros));
        }

        public static bool GuardarAlmacen(CreditoRealAlmacen registro) { return registro != null && Db.Save(registro, TAlmacen); }

        public static bool CancelarAlmacen(uint id) { return Db.Cancel(TAlmacen, id); }

        public static CreditoRealAlmacenes CancelarAlmacenes(uint[] ids) { return new CreditoRealAlmacenes(Db.Cancel<CreditoRealAlmacen>(TAlmacen, ids)); }

        public static CreditoRealAnaquel ObtenerAnaquel(uint id) { return Db.PorId<CreditoRealAnaquel>(TAnaquel, id); }

        public static CreditoRealAnaqueles ObtenerAnaqueles(uint idAlmacen, string nombre, Status status, uint pagina, uint registros)
        {
            return new CreditoRealAnaqueles(Archivo<CreditoRealAnaquel>(TAnaquel, "IdAlmacen", idAlmacen, nombre, status, pagina, registros));
        }

        public static bool GuardarAnaquel(CreditoRealAnaquel registro) { return registro != null && Db.Save(registro, TAnaquel); }

        public static bool CancelarAnaquel(uint id) { return Db.Cancel(TAnaquel, id); }

        public static CreditoRealAnaqueles CancelarAnaqueles(uint[] ids) { return new CreditoRealAnaqueles(Db.Cancel<CreditoRealAnaquel>(TAnaquel, ids)); }

        public static CreditoRealCaja ObtenerCaja(uint id) { return Db.PorId<CreditoRealCaja>(TCaja, id); }

        public static CreditoRealCajas ObtenerCajas(uint idAnaquel, string nombre, Status status, uint pagina, uint registros)
        {
            return new CreditoRealCajas(Archivo<CreditoRealCaja>(TCaja, "IdAnaquel", idAnaquel, nombre, status, pagina, registros));
        }

        public static bool GuardarCaja(CreditoRealCaja registro) { return registro != null && Db.Save(registro, TCaja); }

        public static bool CancelarCaja(uint id) { return Db.Cancel(TCaja, id); }

        public static CreditoRealCajas CancelarCajas(uint[] ids) { return new CreditoRealCajas(Db.Cancel<CreditoRealCaja>(TCaja, ids)); }

        public static CreditoRealSobre ObtenerSobre(uint id)
        {
            var s = Db.PorId<CreditoRealSobre>(TSobre, id);
            // The envelope's documents are the credits whose IdSobre points to it.
            if (s != null) s.Documentos = Creditos("IdSobre = @id", new { id });
            return s;
        }

        public static CreditoRealSobres ObtenerSobres(uint idCaja, string nombre, Status status, uint pagina, uint registros)
        {
            return new CreditoRealSobres(Archivo<CreditoRealSobre>(TSobre, "IdCaja", idCaja, nombre, status, pagina, registros));
        }

        /// <summary>Keeps the envelope in the box (a new box, Id 0, is kept first) holding the paperwork of the credits in Documentos (when given).</summary>
        public static bool GuardarSobre(CreditoRealCaja caja, CreditoRealSobre registro)
        {
            if (caja == null || registro == null) return false;
            // The creator is filled in from the session only when the envelope has none.
            if (registro.CreadoPor == 0) registro.CreadoPor = BMPersonal.ObtenerIdEmpleadoEnSesion();
            // With no Documents list, ids stays null and the credits' links are left untouched.
            var ids = registro.Documentos?.Select(d => d.Id).ToArray();
            // A new box is saved first so its Id can go into the envelope, and that Id must be
            // above 0. The single UPDATE links the listed credits and unlinks the ones no longer
            // listed. For example, if envelope 9 held 1 and 2 and the ids are [2, 3], credit 1 is
            // set to 0 and credits 2 and 3 are set to 9. An empty list unlinks them all.
            return Db.InTransaction((cn, tx) => (caja.Id > 0 || Db.Save(caja, TCaja, cn, tx)) && (registro.IdCaja = caja.Id) > 0 && Db.Save(registro, TSobre, cn, tx)
                && (ids == null || cn.Execute("UPDATE CreditoRealVenta SET IdSobre = IF(Id IN @ids, @Id, 0) WHERE IdSobre = @Id OR Id IN @ids", new { ids, registro.Id }, tx) >= 0));
        }

        public static bool CancelarSobre(uint id) { return Db.Cancel(TSobre, id); }

        public static CreditoRealSobres CancelarSobres(uint[] ids) { return new CreditoRealSobres(Db.Cancel<CreditoRealSobre>(TSobre, ids)); }
        #endregion
    }
}
