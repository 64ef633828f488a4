/*
 * Works the cash-desk tables through Dapper: every change of several steps runs in
 * Db.InTransaction, and rows are locked with Db.Bloquear or SELECT … FOR UPDATE before they are
 * checked. Args adds the shared status and type constants as named parameters, so the SQL can name
 * states such as @pagado or @abierta. Payments move between scheduled and settled through Liquidar
 * and Desaplicar, which both recompute whether the sale is collected. Settling needs an open till
 * session. Journals (Poliza) are found by a key of type, branch, date, account, reference and
 * request, are made on first use by Abrir, and refuse changes once authorized; reports come back
 * as DataSets built by Tabla.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using Dapper;
using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary
{
    /// <summary>
    /// Cash desk: payment methods, banks, registers and their till sessions, the payments of sales and of lender credits,
    /// credit balances, cheques, insurance policies, cash cuts and journals, counter-receipts and lender instalments.
    /// A payment is scheduled EnEspera and settled Pagado in an open till session.
    /// </summary>
    public static partial class BMCajas
    {
        /// <summary>The args with the states the queries name.</summary>
        static DynamicParameters Args(object args = null)
        {
            // The caller's values come first; with no args only the constants are present, as
            // ObtenerUltracreditosSinContrarecibo uses.
            var p = new DynamicParameters(args);
            // Members given by member access, such as Status.Activo or Logical.Si, take their own
            // names, so the SQL sees them as @Activo, @Cancelado, @Si and @No.
            p.AddDynamicParams(new { pagado = StatusPago.Pagado, espera = StatusPago.EnEspera, pCancelado = StatusPago.Cancelado, abierta = StatusCaja.Abierta,
                creditoreal = TipoPago.CREDITOREAL, comision = TipoPago.COMISION, Status.Activo, Status.Cancelado, Logical.Si, Logical.No,
                cerrada = StatusCaja.Cerrada, realizada = StatusPoliza.Realizada, autorizada = StatusPoliza.Autorizada, ppCancelado = StatusPagoProveedor.Cancelado,
                parcialidad = TipoPagoProveedor.Parcialidad, notacredito = TipoPagoProveedor.NotaCredito, vigente = StatusPagoCredito.Vigente });
            return p;
        }

        /// <summary>One table of the query's rows (keys and nulls not enforced: rows may join or repeat).</summary>
        static DataSet Tabla(string nombre, string sql, object args)
        {
            var ds = new DataSet { EnforceConstraints = false };
            using (var cn = Db.Open())
            using (var r = cn.ExecuteReader(sql, Args(args)))
                ds.Tables.Add(nombre).Load(r);
            return ds;
        }

        #region Catálogos
        public static MetodoPago ObtenerMetodoPago(uint id)
        {
            return Db.PorId<MetodoPago>("MetodoPago", id);
        }

        /// <summary>The methods offered for the credit form: its own and those of every form.</summary>
        public static MetodosPago ObtenerMetodosPagoPorFormaCredito(uint idFormaCredito, Status status, uint pagina, uint registros)
        {
            // IdFormaCredito 0 marks a method shared by every form, so IN (0, @idFormaCredito)
            // takes both kinds; a status of 0 drops the status test.
            return new MetodosPago(Db.Query<MetodoPago>("SELECT * FROM MetodoPago WHERE IdFormaCredito IN (0, @idFormaCredito) AND (@status = 0 OR Status = @status) ORDER BY Nombre, Id",
                new { idFormaCredito, status }, pagina, registros));
        }

        public static bool GuardarMetodoPago(MetodoPago registro)
        {
            // A null record returns false without touching the database.
            return registro != null && Db.Save(registro, "MetodoPago");
        }

        public static MetodoPago CancelarMetodoPago(uint id)
        {
            Db.Cancel("MetodoPago", id);
            // The result of the cancel is not checked; the caller gets the row as it reads
            // afterwards.
            return ObtenerMetodoPago(id);
        }

        public static MetodosPago CancelarMetodosPago(uint[] ids)
        {
            return new MetodosPago(Db.Cancel<MetodoPago>("MetodoPago", ids));
        }

        public static Banco ObtenerBanco(uint id)
        {
            return Db.PorId<Banco>("Banco", id);
        }

        public static Bancos ObtenerBancos(Status status, uint pagina, uint registros)
        {
            return new Bancos(Db.Query<Banco>("SELECT * FROM Banco WHERE @status = 0 OR Status = @status ORDER BY Nombre, Id", new { status }, pagina, registros));
        }

        public static bool GuardarBanco(Banco registro)
        {
            return registro != null && Db.Save(registro, "Banco");
        }

        public static bool CancelarBanco(uint id)
        {
            return Db.Cancel("Banco", id);
        }

        public static Bancos CancelarBancos(uint[] ids)
        {
            return new Bancos(Db.Cancel<Banco>("Banco", ids));
        }

        public static Caja ObtenerCaja(uint id)
        {
            return Db.PorId<Caja>("Caja", id);
        }

        public static Cajas ObtenerCajas(uint idSucursal, string serie, Status status, uint pagina, uint registros)
        {
            var p = new DynamicParameters();
            // Db.Filtro takes pairs of a condition with {0} and its value and fills p as it builds
            // the WHERE part, so the same p must reach Db.Query.
            return new Cajas(Db.Query<Caja>("SELECT * FROM Caja" + Db.Filtro(p, "IdSucursal = {0}", idSucursal, "Serie = {0}", serie, "Status = {0}", status)
                + " ORDER BY IdSucursal, Nombre, Id", p, pagina, registros));
        }

        public static bool GuardarCaja(Caja registro)
        {
            return registro != null && Db.Save(registro, "Caja");
        }

        public static Caja CancelarCaja(uint id)
        {
            Db.Cancel("Caja", id);
            return ObtenerCaja(id);
        }

        public static Cajas CancelarCajas(uint[] ids)
        {
            return new Cajas(Db.Cancel<Caja>("Caja", ids));
        }

        public static PolizaSeguro ObtenerPolizaSeguro(uint id)
        {
            return Db.PorId<PolizaSeguro>("PolizaSeguro", id);
        }

        public static PolizaSeguro ObtenerPolizaSeguroPorVenta(uint idVenta)
        {
            // Only an active policy counts, and the newest wins when a sale has several.
            return Db.First<PolizaSeguro>("SELECT * FROM PolizaSeguro WHERE IdVenta = @idVenta AND Status = @Activo ORDER BY Id DESC", Args(new { idVenta }));
        }

        public static PolizasSeguro ObtenerPolizasSeguro(uint idVenta, uint idFactura, string beneficiario, Status status, uint pagina, uint registros)
        {
            var p = new DynamicParameters();
            // The beneficiary is matched as a substring built with CONCAT in SQL, so the text
            // stays a parameter.
            return new PolizasSeguro(Db.Query<PolizaSeguro>("SELECT * FROM PolizaSeguro" + Db.Filtro(p, "IdVenta = {0}", idVenta, "IdFactura = {0}", idFactura,
                "Beneficiario LIKE CONCAT('%', {0}, '%')", beneficiario, "Status = {0}", status) + " ORDER BY Id", p, pagina, registros));
        }

        public static bool GuardarPolizaSeguro(PolizaSeguro registro)
        {
            // A record without a date is stamped with the current time; a given date is kept.
            if (registro != null && registro.Fecha == DateTime.MinValue) registro.Fecha = DateTime.Now;
            return registro != null && Db.Save(registro, "PolizaSeguro");
        }

        public static PolizaSeguro CancelarPolizaSeguro(uint id)
        {
            Db.Cancel("PolizaSeguro", id);
            return ObtenerPolizaSeguro(id);
        }

        public static Ordennuevocredito Obtenerordennuevocredito(string solicitud)
        {
            // The newest order of the request is returned, whatever its status.
            return Db.First<Ordennuevocredito>("SELECT * FROM Ordennuevocredito WHERE Solicitud = @solicitud ORDER BY Id DESC", new { solicitud });
        }

        public static Ordennuevocredito Obtenerordennuevocreditoporcliente(uint idcliente)
        {
            // Only the customer's newest active order is returned.
            return Db.First<Ordennuevocredito>("SELECT * FROM Ordennuevocredito WHERE IdCliente = @idcliente AND Status = @Activo ORDER BY Id DESC", Args(new { idcliente }));
        }

        /// <summary>Tells the customer by SMS that the payment was received.</summary>
        public static bool mandarsms(string telefono, decimal importe)
        {
            // The amount is formatted as currency in the es-MX culture; the result is whatever
            // Sms.Enviar reports.
            return Nyx.Stubs.Sms.Enviar(telefono, string.Format(new CultureInfo("es-MX"), "Recibimos su pago por {0:C}. Gracias por su preferencia.", importe));
        }
        #endregion

        #region Sesiones de caja
        /// <summary>The signed-in employee's open session at the branch; when there is none, one is opened at a free register of the branch.</summary>
        public static MovimientoCaja ObtenerSesion(uint idSucursal)
        {
            // The same query finds the session and re-reads it after the insert, so the newest
            // open session of this employee at this branch is always the one returned.
            const string actual = "SELECT * FROM MovimientoCaja WHERE IdSucursal = @idSucursal AND IdEmpleado = @idEmpleado AND Status = @abierta ORDER BY Id DESC";
            // The employee id is read once, so the lookup, the insert and the re-read all use the
            // same value.
            var args = Args(new { idSucursal, idEmpleado = BMPersonal.ObtenerIdEmpleadoEnSesion() });
            var sesion = Db.First<MovimientoCaja>(actual, args);
            if (sesion != null) return sesion;
            // Opens a session at the lowest-id active register of the branch that has no open
            // session; @idEmpleado > 0 blocks a caller with no signed-in employee, and with no
            // free register nothing is inserted.
            Db.Execute("INSERT INTO MovimientoCaja (IdCaja, IdSucursal, IdEmpleado, FechaApertura, Status) SELECT c.Id, c.IdSucursal, @idEmpleado, NOW(), @abierta FROM Caja c "
                + "WHERE c.IdSucursal = @idSucursal AND c.Status = @Activo AND @idEmpleado > 0 AND NOT EXISTS (SELECT 1 FROM MovimientoCaja m WHERE m.IdCaja = c.Id "
                + "AND m.Status = @abierta) ORDER BY c.Id LIMIT 1", args);
            // The re-read, not the insert count, decides the result: null when no register was
            // free.
            return Db.First<MovimientoCaja>(actual, args);
        }

        public static MovimientoCaja ObtenerMovimiento(uint id)
        {
            return Db.PorId<MovimientoCaja>("MovimientoCaja", id);
        }

        public static MovimientosCaja ObtenerMovimientos(DateTime fechaInicial, DateTime fechaFinal, uint idCaja, uint idSucursal, StatusCaja status, uint pagina, uint registros)
        {
            var p = new DynamicParameters();
            // The final date goes through Db.Hasta and is compared with <, so it is an upper bound
            // not included.
            return new MovimientosCaja(Db.Query<MovimientoCaja>("SELECT * FROM MovimientoCaja" + Db.Filtro(p, "FechaApertura >= {0}", fechaInicial, "FechaApertura < {0}",
                Db.Hasta(fechaFinal), "IdCaja = {0}", idCaja, "IdSucursal = {0}", idSucursal, "Status = {0}", status) + " ORDER BY Id DESC", p, pagina, registros));
        }

        /// <summary>Whether the session is open and the signed-in employee's.</summary>
        public static bool ValidarMovimiento(uint idMovimiento)
        {
            // A session of another employee, a closed one or an unknown id all give false.
            return Db.First<int>("SELECT COUNT(*) FROM MovimientoCaja WHERE Id = @idMovimiento AND Status = @abierta AND IdEmpleado = @idEmpleado",
                Args(new { idMovimiento, idEmpleado = BMPersonal.ObtenerIdEmpleadoEnSesion() })) > 0;
        }

        /// <summary>Closes the open session of the register with the total of the payments taken in it.</summary>
        public static bool CerrarMovimiento(uint idMovimiento, uint idCaja)
        {
            // The total is summed inside the UPDATE from the session's settled payments, 0 when
            // none; the open-status test makes a second close return false and leave the first
            // total.
            return Db.Execute("UPDATE MovimientoCaja SET Status = @cerrada, FechaCierre = NOW(), Importe = (SELECT COALESCE(SUM(Importe), 0) FROM Pago WHERE IdMovimiento = @idMovimiento "
                + "AND Status = @pagado) WHERE Id = @idMovimiento AND IdCaja = @idCaja AND Status = @abierta", Args(new { idMovimiento, idCaja })) > 0;
        }

        static bool Abierta(IDbConnection cn, IDbTransaction tx, uint idMovimiento)
        {
            // Reads through tx, so inside a transaction it sees what earlier steps of it changed.
            return cn.ExecuteScalar<int>("SELECT COUNT(*) FROM MovimientoCaja WHERE Id = @idMovimiento AND Status = @abierta", Args(new { idMovimiento }), tx) > 0;
        }
        #endregion

        #region Pagos
        public static Pagos ObtenerPagos(Status status, uint pagina, uint registros)
        {
            return new Pagos(Db.Query<Pago>("SELECT * FROM Pago WHERE @status = 0 OR Status = @status ORDER BY Id DESC", new { status }, pagina, registros));
        }

        /// <summary>The scheduled payments of the sales a transport order delivers, to collect on delivery.</summary>
        public static Pagos ObtenerPagosPorCobrarParaOrdenTransporte(uint idOrden)
        {
            // EntregaOrden ties an order to a sale through IdOrigen when Origen is VentaAEntregar;
            // only active links and payments still scheduled count.
            return new Pagos(Db.Query<Pago>("SELECT * FROM Pago WHERE Status = @espera AND IdVenta IN (SELECT IdOrigen FROM EntregaOrden WHERE IdOrdenTransporte = @idOrden "
                + "AND Origen = @venta AND Status = @Activo) ORDER BY IdVenta, FechaProgramada, Id", Args(new { idOrden, venta = TipoOrigenEntrega.VentaAEntregar })));
        }

        public static Pagos ObtenerComisionesSinFacturar(uint idSucursal)
        {
            // A commission belongs to a branch through the session it was settled in;
            // IdComprobante 0 marks one not yet on a voucher.
            return new Pagos(Db.Query<Pago>("SELECT p.* FROM Pago p JOIN MovimientoCaja m ON m.Id = p.IdMovimiento WHERE m.IdSucursal = @idSucursal AND p.Tipo = @comision "
                + "AND p.Status = @pagado AND p.IdComprobante = 0 ORDER BY p.Id", Args(new { idSucursal })));
        }

        public static Pagos ObtenerComisionesPorComprobante(uint idComprobante)
        {
            return new Pagos(Db.Query<Pago>("SELECT * FROM Pago WHERE IdComprobante = @idComprobante AND Tipo = @comision ORDER BY Id", Args(new { idComprobante })));
        }

        /// <summary>Marks the sale collected when its settled payments cover it, not collected otherwise.</summary>
        static bool Cobrada(IDbConnection cn, IDbTransaction tx, uint idVenta)
        {
            // Compares the sale amount with the sum of its settled payments, so it must run after
            // the change it reflects, on the same tx; with an amount of 1000 and settled 600 and
            // 400 the sale is Si, and cancelling the 400 turns it No.
            cn.Execute("UPDATE Venta v SET Cobrada = IF(v.Importe <= (SELECT COALESCE(SUM(Importe), 0) FROM Pago WHERE IdVenta = v.Id AND Status = @pagado), @Si, @No) "
                + "WHERE Id = @idVenta", Args(new { idVenta }), tx);
            // Always true, so it can end an && chain without deciding its result.
            return true;
        }

        /// <summary>
        /// Settles importe of the scheduled payment p in open session idMovimiento, by a method or from the sale's customer's credit
        /// balance idSaldoFavor; paying a part leaves the rest scheduled as a new payment.
        /// </summary>
        static bool Liquidar(IDbConnection cn, IDbTransaction tx, Pago p, uint idMovimiento, uint idMetodoPago, uint idBanco, uint idSaldoFavor, decimal importe)
        {
            // Refuses a payment not scheduled, an amount that is not positive or exceeds what is
            // due, neither a method nor a balance, or a closed session. With a balance, the
            // conditional UPDATE both checks and draws it: active, of the sale's customer and
            // holding at least importe, else no row changes and the result is false.
            if (p?.Status != StatusPago.EnEspera || importe <= 0 || importe > p.Importe || idMetodoPago + idSaldoFavor == 0 || !Abierta(cn, tx, idMovimiento)
                || (idSaldoFavor > 0 && cn.Execute("UPDATE SaldoAFavor SET Saldo = Saldo - @importe WHERE Id = @idSaldoFavor AND Status = @Activo AND Saldo >= @importe "
                    + "AND IdCliente = (SELECT IdCliente FROM Venta WHERE Id = @IdVenta)", Args(new { importe, idSaldoFavor, p.IdVenta }), tx) == 0))
                return false;
            // A part payment splits the row: a scheduled copy for the rest is inserted from the
            // stored row, which still holds the full amount, so this must come before the save
            // below; 1000 due and 300 paid leave a new payment of 700 and p settled at 300.
            if (importe < p.Importe)
                cn.Execute("INSERT INTO Pago (IdVenta, IdCliente, Tipo, Importe, FechaPago, FechaProgramada, Status, ModificadoPor) SELECT IdVenta, IdCliente, Tipo, "
                    + "Importe - @importe, FechaPago, FechaProgramada, Status, ModificadoPor FROM Pago WHERE Id = @Id", new { importe, p.Id }, tx);
            // p is rewritten in place as the settled part; public callers return this same object.
            p.IdMovimiento = idMovimiento;
            p.IdMetodoPago = idMetodoPago;
            p.IdBanco = idBanco;
            p.IdSaldoFavor = idSaldoFavor;
            p.Importe = importe;
            p.FechaPago = DateTime.Now;
            p.Status = StatusPago.Pagado;
            p.ModificadoPor = BMPersonal.ObtenerIdEmpleadoEnSesion();
            return Db.Save(p, "Pago", cn, tx) && Cobrada(cn, tx, p.IdVenta);
        }

        /// <summary>Puts a settled payment back to scheduled, returning what it drew from a credit balance.</summary>
        static bool Desaplicar(IDbConnection cn, IDbTransaction tx, Pago p)
        {
            // Uses p's Importe and IdSaldoFavor as parameters, so it must run before they are
            // cleared; the whole settled amount goes back to the balance it came from.
            cn.Execute("UPDATE SaldoAFavor SET Saldo = Saldo + @Importe WHERE Id = @IdSaldoFavor", p, tx);
            // Clearing the movement, method, bank and balance detaches the payment from its
            // session, so a later close no longer counts it.
            p.IdMovimiento = p.IdMetodoPago = p.IdBanco = p.IdSaldoFavor = 0;
            p.Status = StatusPago.EnEspera;
            p.ModificadoPor = BMPersonal.ObtenerIdEmpleadoEnSesion();
            return Db.Save(p, "Pago", cn, tx) && Cobrada(cn, tx, p.IdVenta);
        }

        /// <summary>
        /// Schedules the balance of a processed sale in the payments of its policy: the term's number of payments, one every period's
        /// days from the sale's date, the last one taking the cents left. A sale that already has scheduled payments keeps them.
        /// </summary>
        public static Pagos GenerarPagos(uint idVenta)
        {
            return Db.InTransaction((cn, tx) =>
            {
                // The sale is locked first, so two calls for one sale run one after the other and
                // the second sees the payments the first made.
                var v = Db.Bloquear<Venta>(cn, tx, "Venta", idVenta);
                // Only a sale to deliver or delivered gets a schedule; any other gives null.
                if (v == null || (v.Status != StatusVenta.PorEntregar && v.Status != StatusVenta.Entregada)) return false;
                var args = Args(new { idVenta });
                // Any scheduled payment counts as an existing schedule, and the call succeeds
                // without adding one.
                if (cn.ExecuteScalar<int>("SELECT COUNT(*) FROM Pago WHERE IdVenta = @idVenta AND Status = @espera", args, tx) > 0) return true;
                // The balance is the sale amount less what is already settled: an amount of 1200
                // with 200 paid leaves 1000 to spread.
                var saldo = v.Importe - cn.ExecuteScalar<decimal>("SELECT COALESCE(SUM(Importe), 0) FROM Pago WHERE IdVenta = @idVenta AND Status = @pagado", args, tx);
                if (saldo > 0)
                    foreach (var (fecha, importe) in BMPoliticas.Calendario(v.IdPolitica, saldo, v.FechaVenta.Date, 0))
                        Db.Save(new Pago { IdVenta = idVenta, IdCliente = v.IdCliente, Tipo = TipoPago.ABONO_CUENTA, Importe = importe, FechaPago = fecha, FechaProgramada = fecha,
                            Status = StatusPago.EnEspera, ModificadoPor = BMPersonal.ObtenerIdEmpleadoEnSesion() }, "Pago", cn, tx);
                // A sale with nothing left to pay still succeeds and returns its payments.
                return true;
            }) ? ObtenerPagosPorVenta(idVenta) : null;
        }

        /// <summary>Settles the scheduled payment (a cheque, when it has a folio, is kept as what paid it).</summary>
        public static Pago AplicarPago(uint idMovimiento, uint idPago, uint idMetodoPago, uint idSaldoFavor, decimal importe, Cheque cheque)
        {
            Pago p = null;
            // p is assigned inside the lambda, so the locked and settled payment is what comes
            // back, and null when any step fails; the bank comes from the cheque, 0 without one.
            return Db.InTransaction((cn, tx) => Liquidar(cn, tx, p = Db.Bloquear<Pago>(cn, tx, "Pago", idPago), idMovimiento, idMetodoPago, cheque?.IdBanco ?? 0, idSaldoFavor,
                importe) && GuardarCheque(cn, tx, cheque, idPago, importe)) ? p : null;
        }

        /// <summary>Keeps the cheque, when it has a folio, as what paid importe of payment idPago.</summary>
        static bool GuardarCheque(IDbConnection cn, IDbTransaction tx, Cheque cheque, uint idPago, decimal importe)
        {
            // No cheque, or one without folio, lets the payment succeed.
            if (string.IsNullOrEmpty(cheque?.Folio)) return true;
            // Whatever id, payment, amount or date the caller sent is replaced by this
            // settlement's values before the save.
            cheque.Id = 0;
            cheque.IdPago = idPago;
            cheque.Importe = importe;
            cheque.Fecha = cheque.Fecha == DateTime.MinValue ? DateTime.Now : cheque.Fecha;
            return Db.Save(cheque, "Cheque", cn, tx);
        }

        /// <summary>Unapplies a payment settled in the session, while the session is open.</summary>
        public static Pago DesaplicarPago(uint idPago, uint idMovimiento)
        {
            Pago p = null;
            // Only a payment settled in this very session, while the session is open, can be
            // unapplied; anything else returns null and changes nothing.
            return Db.InTransaction((cn, tx) => (p = Db.Bloquear<Pago>(cn, tx, "Pago", idPago))?.Status == StatusPago.Pagado && p.IdMovimiento == idMovimiento
                && Abierta(cn, tx, idMovimiento) && Desaplicar(cn, tx, p)) ? p : null;
        }

        /// <summary>Unapplies every payment that the cheques of the folio paid, and cancels the cheques.</summary>
        public static ChequesPagarDesaplicar DesaplicarPagosCheques(string folio)
        {
            var r = new ChequesPagarDesaplicar { Folio = folio, Pagos = new Pagos() };
            return Db.InTransaction((cn, tx) =>
            {
                // The payments are locked and read fully with ToList before the loop runs more
                // commands on the same connection.
                foreach (var p in cn.Query<Pago>("SELECT p.* FROM Pago p JOIN Cheque c ON c.IdPago = p.Id WHERE c.Folio = @folio AND c.Status = @Activo AND p.Status = @pagado FOR UPDATE",
                    Args(new { folio }), tx).ToList())
                {
                    // One failure fails the whole folio, and the method returns null.
                    if (!Desaplicar(cn, tx, p)) return false;
                    r.Pagos.Add(p);
                }
                // The result rests on cheques being cancelled: a folio with no active cheque
                // returns null even when no payment was unapplied.
                return cn.Execute("UPDATE Cheque SET Status = @Cancelado WHERE Folio = @folio AND Status = @Activo", Args(new { folio }), tx) > 0;
            }) ? r : null;
        }

        /// <summary>Swaps the due dates of two payments of one sale: what was paid on one moves to the other's place.</summary>
        public static Pagos Intercambiar(uint idPagoOrigen, uint idPagoDestino)
        {
            Pago o = null, d = null;
            // Both payments are locked and must differ, share a sale and not be cancelled. Dapper
            // runs the UPDATE once per element of the array and sums the counts, which must be 2:
            // o due on day 10 and d due on day 40 end with o on day 40 and d on day 10.
            return Db.InTransaction((cn, tx) => (o = Db.Bloquear<Pago>(cn, tx, "Pago", idPagoOrigen)) != null && (d = Db.Bloquear<Pago>(cn, tx, "Pago", idPagoDestino)) != null && o.Id != d.Id
                && o.IdVenta == d.IdVenta && o.Status != StatusPago.Cancelado && d.Status != StatusPago.Cancelado
                && cn.Execute("UPDATE Pago SET FechaProgramada = @fecha WHERE Id = @Id", new[] { new { o.Id, fecha = d.FechaProgramada }, new { d.Id, fecha = o.FechaProgramada } }, tx) == 2)
                ? ObtenerPagosPorVenta(o.IdVenta) : null;
        }

        /// <summary>Settles a scheduled payment collected when the goods were delivered.</summary>
        public static Pago CobrarAlEntregar(uint idMovimiento, uint idPago, uint idMetodoPago, decimal importe)
        {
            Pago p = null;
            // Like AplicarPago without bank, balance or cheque: the amount is paid by method
            // idMetodoPago.
            return Db.InTransaction((cn, tx) => Liquidar(cn, tx, p = Db.Bloquear<Pago>(cn, tx, "Pago", idPago), idMovimiento, idMetodoPago, 0, 0, importe)) ? p : null;
        }

        public static Pago CancelarPago(uint id, string observaciones)
        {
            Db.InTransaction((cn, tx) =>
            {
                var p = Db.Bloquear<Pago>(cn, tx, "Pago", id);
                // A settled payment is first unapplied, which returns any balance it drew; an
                // unknown or already cancelled one stops here.
                if (p == null || p.Status == StatusPago.Cancelado || (p.Status == StatusPago.Pagado && !Desaplicar(cn, tx, p))) return false;
                return cn.Execute("UPDATE Pago SET Status = @pCancelado, Observaciones = @observaciones WHERE Id = @id", Args(new { id, observaciones }), tx) > 0
                    && Cobrada(cn, tx, p.IdVenta);
            });
            // The payment is read after the transaction, so the caller gets it whether or not the
            // cancel took place.
            return ObtenerPago(id);
        }

        /// <summary>A payment of a layaway, up to what it owes, settled at once.</summary>
        public static Pago GenerarPagoApartado(uint idMovimiento, uint idSaldoFavor, Pago pago)
        {
            // The caller's pago is filled in and returned; null when the sale is not a layaway or
            // the amount exceeds what is still owed, so a layaway of 500 with 350 settled accepts
            // up to 150.
            return pago != null && Db.InTransaction((cn, tx) =>
            {
                var v = Db.Bloquear<Venta>(cn, tx, "Venta", pago.IdVenta);
                if (v?.Status != StatusVenta.Apartado || pago.Importe > v.Importe - cn.ExecuteScalar<decimal>("SELECT COALESCE(SUM(Importe), 0) FROM Pago WHERE IdVenta = @IdVenta "
                    + "AND Status = @pagado", Args(new { pago.IdVenta }), tx)) return false;
                // Always written as a new row, first scheduled, so that Liquidar settles it
                // through the usual checks.
                pago.Id = 0;
                pago.IdCliente = v.IdCliente;
                pago.Tipo = pago.Tipo == TipoPago.Todos ? TipoPago.ABONO_CUENTA : pago.Tipo;
                pago.FechaPago = pago.FechaProgramada = DateTime.Now;
                pago.Status = StatusPago.EnEspera;
                return Db.Save(pago, "Pago", cn, tx) && Liquidar(cn, tx, pago, idMovimiento, pago.IdMetodoPago, pago.IdBanco, idSaldoFavor, pago.Importe);
            }) ? pago : null;
        }
        #endregion

        #region Ultracrédito
        /// <summary>Pays importe (none: nothing) of the lender's credit c in the session: a payment of its sale; an instalment lowers the credit's balance.</summary>
        static bool PagarCredito(IDbConnection cn, IDbTransaction tx, Pagos pagos, uint idMovimiento, CesionCliente c, TipoPago tipo, uint idMetodoPago, uint idBanco, decimal importe)
        {
            // An amount of 0 counts as done without a row, so the late charge and commission may
            // be left out.
            if (importe == 0) return true;
            // Only a CREDITOREAL payment lowers the credit's balance, and only when the balance
            // covers it; late charges and commissions just add payments.
            if (c?.Status != StatusPagoCredito.Vigente || (tipo == TipoPago.CREDITOREAL
                && cn.Execute("UPDATE CesionCliente SET Saldo = Saldo - @importe WHERE Id = @Id AND Saldo >= @importe", new { importe, c.Id }, tx) == 0)) return false;
            // The customer is read from the credit's sale; the payment is created scheduled and
            // then settled by Liquidar, so the session and method checks apply.
            var p = new Pago { IdVenta = c.IdVenta, IdCliente = cn.ExecuteScalar<uint>("SELECT IdCliente FROM Venta WHERE Id = @IdVenta", c, tx), Tipo = tipo, Importe = importe,
                FechaPago = DateTime.Now, FechaProgramada = DateTime.Now, Status = StatusPago.EnEspera };
            pagos.Add(p);
            return Db.Save(p, "Pago", cn, tx) && Liquidar(cn, tx, p, idMovimiento, idMetodoPago, idBanco, 0, importe);
        }

        static CesionCliente Credito(IDbConnection cn, IDbTransaction tx, string condicion, object args)
        {
            // condicion is pasted into the SQL and may use aliases c and v; the first matching
            // credit by id is locked.
            return cn.QueryFirstOrDefault<CesionCliente>("SELECT c.* FROM CesionCliente c JOIN Venta v ON v.Id = c.IdVenta WHERE " + condicion + " ORDER BY c.Id LIMIT 1 FOR UPDATE", args, tx);
        }

        /// <summary>A customer's payment on his standing lender credit, with its late charge and commission, each by its own method.</summary>
        public static Pagos GenerarPagoUltracredito(uint idMovimiento, uint idMetodoPago, uint idMetodoPagoComision, uint idMetodoPagoCargo, uint idCliente, decimal importe,
            decimal importeCargo, decimal importeComision)
        {
            var pagos = new Pagos();
            return Db.InTransaction((cn, tx) =>
            {
                // The oldest standing credit of the customer that holds at least importe is used
                // for all three payments.
                var c = Credito(cn, tx, "v.IdCliente = @idCliente AND c.Status = @vigente AND c.Saldo >= @importe", Args(new { idCliente, importe }));
                // The three run in order and stop at the first failure; pagos.Count > 0 makes a
                // call with all three amounts 0 fail.
                return PagarCredito(cn, tx, pagos, idMovimiento, c, TipoPago.CREDITOREAL, idMetodoPago, 0, importe)
                    && PagarCredito(cn, tx, pagos, idMovimiento, c, TipoPago.INTERESMORA, idMetodoPagoCargo, 0, importeCargo)
                    && PagarCredito(cn, tx, pagos, idMovimiento, c, TipoPago.COMISION, idMetodoPagoComision, 0, importeComision) && pagos.Count > 0;
            }) ? pagos : null;
        }

        /// <summary>The payment as given (by default an instalment) on the standing lender credit of its sale; the sale's payments.</summary>
        public static Pagos AplicarPagoUltracredito(uint idMovimiento, Pago pago)
        {
            // Args(pago) supplies @IdVenta for the credit's lookup; a zero or negative amount, or
            // no standing credit, returns null.
            return pago != null && Db.InTransaction((cn, tx) => pago.Importe > 0 && PagarCredito(cn, tx, new Pagos(), idMovimiento, Credito(cn, tx, "c.IdVenta = @IdVenta AND c.Status = @vigente",
                Args(pago)), pago.Tipo == TipoPago.Todos ? TipoPago.CREDITOREAL : pago.Tipo, pago.IdMetodoPago, pago.IdBanco, pago.Importe)) ? ObtenerPagosPorVenta(pago.IdVenta) : null;
        }

        /// <summary>Pays importe of the lender credit; the payments of its sale.</summary>
        public static Pagos AplicarPagoUltracreditoPorImporte(uint idMovimiento, uint idCredito, decimal importe, uint idMetodoPago, uint idBanco)
        {
            CesionCliente c = null;
            // The credit is found by id with no status test; PagarCredito refuses one not
            // standing. c is read after the transaction only when it succeeded, so it is set
            // there.
            return Db.InTransaction((cn, tx) => importe > 0 && PagarCredito(cn, tx, new Pagos(), idMovimiento, c = Credito(cn, tx, "c.Id = @idCredito", new { idCredito }),
                TipoPago.CREDITOREAL, idMetodoPago, idBanco, importe)) ? ObtenerPagosPorVenta(c.IdVenta) : null;
        }
        #endregion

        #region Saldos a favor
        public static SaldoAFavor ObtenerSaldoAFavor(uint id)
        {
            return Db.PorId<SaldoAFavor>("SaldoAFavor", id);
        }

        public static SaldosAFavor ObtenerSaldosAFavor(Status status, uint pagina, uint registros)
        {
            return new SaldosAFavor(Db.Query<SaldoAFavor>("SELECT * FROM SaldoAFavor WHERE @status = 0 OR Status = @status ORDER BY Id DESC", new { status }, pagina, registros));
        }

        public static SaldosAFavor ObtenerSaldosAFavorPorCliente(uint idCliente)
        {
            return new SaldosAFavor(Db.Query<SaldoAFavor>("SELECT * FROM SaldoAFavor WHERE IdCliente = @idCliente AND Status = @Activo ORDER BY Id", Args(new { idCliente })));
        }

        /// <summary>The customer's balances with a refund authorized and not yet paid back.</summary>
        public static SaldosAFavor ObtenerSaldosAFavorParaDevolucion(uint idCliente)
        {
            // PorDevolver holds the authorized refund not yet paid; only active balances with one
            // pending are listed.
            return new SaldosAFavor(Db.Query<SaldoAFavor>("SELECT * FROM SaldoAFavor WHERE IdCliente = @idCliente AND Status = @Activo AND PorDevolver > 0 ORDER BY Id",
                Args(new { idCliente })));
        }

        /// <summary>A new balance starts whole (Saldo = Importe), dated now.</summary>
        public static bool GuardarSaldoAFavor(SaldoAFavor registro)
        {
            // registro?.Id == 0 is false for null, so null reaches the final test and returns
            // false; a new balance of 250 starts with Saldo 250 and nothing to refund.
            if (registro?.Id == 0)
            {
                registro.Saldo = registro.Importe;
                registro.PorDevolver = 0;
                registro.Fecha = DateTime.Now;
            }
            // A record with an amount of zero or less is never saved.
            return registro != null && registro.Importe > 0 && Db.Save(registro, "SaldoAFavor");
        }

        public static bool CancelarSaldoAFavor(uint id)
        {
            return Db.Cancel("SaldoAFavor", id);
        }

        public static bool AutorizarDevolucionSaldoFavor(uint id, decimal importe)
        {
            // The refund may not exceed the current balance; a new authorization replaces the
            // previous amount rather than adding to it.
            return Db.Execute("UPDATE SaldoAFavor SET PorDevolver = @importe WHERE Id = @id AND Status = @Activo AND @importe > 0 AND @importe <= Saldo", Args(new { id, importe })) > 0;
        }

        /// <summary>Pays back the authorized refund from an open session.</summary>
        public static bool DevolverSaldoAFavor(uint id, uint idMovimiento)
        {
            // One statement lowers the balance by the authorized refund, clears it and records the
            // session that paid it: Saldo 500 with PorDevolver 200 leaves 300 and 0.
            return Db.InTransaction((cn, tx) => Abierta(cn, tx, idMovimiento) && cn.Execute("UPDATE SaldoAFavor SET Saldo = Saldo - PorDevolver, PorDevolver = 0, "
                + "IdMovimiento = @idMovimiento WHERE Id = @id AND Status = @Activo AND PorDevolver > 0", Args(new { id, idMovimiento }), tx) > 0);
        }
        #endregion

        #region Cheques
        public static Cheque ObtenerCheque(uint id)
        {
            return Db.PorId<Cheque>("Cheque", id);
        }

        public static Cheques ObtenerChequesPorVenta(uint idVenta)
        {
            // A cheque reaches a sale only through the payment it paid.
            return new Cheques(Db.Query<Cheque>("SELECT c.* FROM Cheque c JOIN Pago p ON p.Id = c.IdPago WHERE p.IdVenta = @idVenta ORDER BY c.Id", new { idVenta }));
        }

        /// <summary>The cheques issued to the supplier.</summary>
        public static Cheques ObtenerChequesPorproveedor(uint idProveedor)
        {
            // Reads ChequeProveedor rows into Cheque objects; only the listed columns are filled.
            return new Cheques(Db.Query<Cheque>("SELECT Id, Folio, Cuenta, Fecha, Importe, Status FROM ChequeProveedor WHERE IdProveedor = @idProveedor ORDER BY Id", new { idProveedor }));
        }

        public static Cheques ObtenerCheques(uint idPago, uint idBanco, DateTime fechaInicial, DateTime fechaFinal, Status status, uint pagina, uint registros)
        {
            var p = new DynamicParameters();
            return new Cheques(Db.Query<Cheque>("SELECT * FROM Cheque" + Db.Filtro(p, "IdPago = {0}", idPago, "IdBanco = {0}", idBanco, "Fecha >= {0}", fechaInicial,
                "Fecha < {0}", Db.Hasta(fechaFinal), "Status = {0}", status) + " ORDER BY Id", p, pagina, registros));
        }

        public static bool GuardarCheque(Cheque registro)
        {
            // A cheque without a date is stamped with the current time.
            if (registro != null && registro.Fecha == DateTime.MinValue) registro.Fecha = DateTime.Now;
            return registro != null && Db.Save(registro, "Cheque");
        }

        public static bool EliminarCheque(uint id)
        {
            // Removes the row outright rather than setting a status; false when no row had the id.
            return Db.Execute("DELETE FROM Cheque WHERE Id = @id", new { id }) > 0;
        }
        #endregion

        #region Corte y pólizas
        const string PagosDelDia = " FROM Pago p JOIN MovimientoCaja m ON m.Id = p.IdMovimiento LEFT JOIN MetodoPago mp ON mp.Id = p.IdMetodoPago LEFT JOIN Banco b ON b.Id = p.IdBanco "
            + "WHERE m.IdSucursal = @IdSucursal AND p.Status = @pagado AND p.FechaPago >= @Fecha AND p.FechaPago < @Fecha + INTERVAL 1 DAY";

        /// <summary>
        /// The key of one journal, filled from a Poliza object; &lt;=&gt; is MySQL's null-safe
        /// equality, so two null dates also match.
        /// </summary>
        const string Clave = "pz.Tipo = @Tipo AND pz.IdSucursal = @IdSucursal AND pz.Fecha <=> @Fecha AND pz.Cuenta = @Cuenta AND pz.Referencia = @Referencia AND pz.IdSolicitud = @IdSolicitud";

        /// <summary>The lines a journal takes from its payments: a cargo per row of the query, an abono of their total.</summary>
        static string Generadas(string cargos, string cuenta, string concepto)
        {
            // Builds the cargo rows, then one abono on cuenta for their sum, then a trailing UNION
            // ALL so the hand-written entries can follow; HAVING COUNT(*) > 0 drops the abono when
            // there is no cargo, and cargos of 300 and 200 give an abono of 500.
            return "SELECT * FROM (" + cargos + ") c UNION ALL SELECT CAST(0 AS UNSIGNED), " + cuenta + ", '', '" + concepto + "', 'Abono', SUM(Importe) FROM (" + cargos + ") c HAVING COUNT(*) > 0 UNION ALL ";
        }

        /// <summary>
        /// Shared tail of the supplier-payment cargo queries; it ends in AND, so each use appends
        /// the rest of its condition.
        /// </summary>
        const string PagosProveedor = ", 'Cargo' AS TipoAsiento, pp.Importe FROM PagoProveedor pp JOIN Proveedor pr ON pr.Id = pp.IdProveedor LEFT JOIN ChequeProveedor ch "
            + "ON ch.Id = pp.IdCheque WHERE pp.IdMetodoPago <> 0 AND pp.Status <> @ppCancelado AND ";

        /// <summary>
        /// Indexed by the journal type's number in Ver, so each entry must keep its type's
        /// position; entry 0 is empty, so a journal of that type shows only its hand-written
        /// entries.
        /// </summary>
        static readonly string[] Lineas =
        {
            "",
            Generadas("SELECT CAST(0 AS UNSIGNED) AS Id, mp.Cuenta, '' AS Referencia, COALESCE(mp.Nombre, 'Saldo a favor') AS Concepto, 'Cargo' AS TipoAsiento, SUM(p.Importe) AS Importe" + PagosDelDia
                + " GROUP BY p.IdMetodoPago, mp.Cuenta, mp.Nombre", "''", "Cobranza del día"),
            Generadas("SELECT CAST(0 AS UNSIGNED) AS Id, pr.Rfc AS Cuenta, COALESCE(ch.Folio, '') AS Referencia, pr.Nombre AS Concepto" + PagosProveedor + "pp.Tipo = @parcialidad AND pp.FechaPago >= @Fecha "
                + "AND pp.FechaPago < @Fecha + INTERVAL 1 DAY AND (@Cuenta = '' OR ch.Cuenta = @Cuenta) AND (@Referencia = '' OR ch.Folio = @Referencia)", "@Cuenta", "Bancos"),
            Generadas("SELECT CAST(0 AS UNSIGNED) AS Id, pr.Rfc AS Cuenta, '' AS Referencia, pr.Nombre AS Concepto" + PagosProveedor + "pp.Tipo = @notacredito AND pp.IdSolicitud = @IdSolicitud", "''", "Notas de crédito")
        };

        static Poliza Corte(int idsucursal, DateTime fecha)
        {
            // Account and reference are empty rather than null so the = tests of the key can
            // match.
            return new Poliza { Tipo = TipoPoliza.Corte, IdSucursal = (uint)idsucursal, Fecha = fecha.Date, Cuenta = "", Referencia = "" };
        }

        static Poliza Egresos(DateTime fecha, string cuenta, string referencia)
        {
            // A null account or reference becomes empty for the same reason.
            return new Poliza { Tipo = TipoPoliza.Egresos, Fecha = fecha.Date, Cuenta = cuenta ?? "", Referencia = referencia ?? "" };
        }

        /// <summary>The journal of a supplier credit note, by its request.</summary>
        static Poliza NotaCredito(int idSolicitud)
        {
            return new Poliza { Tipo = TipoPoliza.NotaCredito, IdSolicitud = (uint)idSolicitud, Cuenta = "", Referencia = "" };
        }

        /// <summary>The journal of the key, made (Pendiente) when there is none yet.</summary>
        static Poliza Abrir(IDbConnection cn, IDbTransaction tx, Poliza clave)
        {
            // Locks the journal so that writers of one key wait for each other; when none exists,
            // the key object itself is saved as a new pending journal and returned.
            var p = cn.QueryFirstOrDefault<Poliza>("SELECT * FROM Poliza pz WHERE " + Clave + " FOR UPDATE", clave, tx);
            if (p != null) return p;
            clave.Status = StatusPoliza.Pendiente;
            return Db.Save(clave, "Poliza", cn, tx) ? clave : null;
        }

        /// <summary>
        /// The journal: the lines taken from its payments (unless vparam asks for the entries added by hand only) and those entries.
        /// </summary>
        static DataSet Ver(Poliza clave, int vparam)
        {
            // vparam 0 puts the generated lines first; they end in UNION ALL, so the entries query
            // completes the statement, and clave supplies the parameters of both parts.
            return clave == null ? null : Tabla("Poliza", (vparam == 0 ? Lineas[(int)clave.Tipo] : "") + "SELECT r.Id, r.Cuenta, r.Referencia, r.Concepto, r.TipoAsiento, r.Importe "
                + "FROM PartidaPoliza r JOIN Poliza pz ON pz.Id = r.IdPoliza WHERE " + Clave + " AND r.Status = @Activo", clave);
        }

        /// <summary>The journal of an entry added by hand.</summary>
        static DataSet VerDe(uint idPartida)
        {
            // An unknown entry gives no journal and so a null DataSet.
            return Ver(Db.First<Poliza>("SELECT pz.* FROM Poliza pz JOIN PartidaPoliza r ON r.IdPoliza = pz.Id WHERE r.Id = @idPartida", new { idPartida }), 0);
        }

        /// <summary>
        /// Writes an entry (tabla: PartidaPoliza) or a slip (FichaCorte): a new one (id 0) in the journal of the key, else the one with the id in its
        /// own journal; never in an authorized journal.
        /// </summary>
        static bool Anotar(Poliza clave, string tabla, uint id, Func<IDbConnection, IDbTransaction, uint, bool> guardar)
        {
            return Db.InTransaction((cn, tx) =>
            {
                // A new entry opens the key's journal; an existing one finds its journal through
                // its own active row, locked, so a cancelled or unknown row gives false.
                var p = id == 0 ? Abrir(cn, tx, clave) : cn.QueryFirstOrDefault<Poliza>("SELECT pz.* FROM Poliza pz JOIN " + tabla + " r ON r.IdPoliza = pz.Id "
                    + "WHERE r.Id = @id AND r.Status = @Activo FOR UPDATE", Args(new { id }), tx);
                // An authorized journal refuses every change.
                return p != null && p.Status != StatusPoliza.Autorizada && guardar(cn, tx, p.Id);
            });
        }

        static bool Partida(uint id, Poliza clave, string cuenta, string referencia, string concepto, decimal importe, string tipoasiento)
        {
            // A new entry is saved active in the journal; an existing one gets its account,
            // concept, amount and type rewritten, its reference unchanged.
            return Anotar(clave, "PartidaPoliza", id, (cn, tx, idPoliza) => id == 0 ? Db.Save(new PartidaPoliza { IdPoliza = idPoliza, Cuenta = cuenta, Referencia = referencia,
                Concepto = concepto, Importe = importe, TipoAsiento = tipoasiento, Status = Status.Activo }, "PartidaPoliza", cn, tx)
                : cn.Execute("UPDATE PartidaPoliza SET Cuenta = @cuenta, Concepto = @concepto, Importe = @importe, TipoAsiento = @tipoasiento WHERE Id = @id",
                    new { id, cuenta, concepto, importe, tipoasiento }, tx) > 0);
        }

        static bool Cancelar(string tabla, uint id)
        {
            // No key is needed because only existing rows are cancelled; tabla is pasted into the
            // SQL and always comes from this class's own calls.
            return id > 0 && Anotar(null, tabla, id, (cn, tx, idPoliza) => cn.Execute("UPDATE " + tabla + " SET Status = @Cancelado WHERE Id = @id", Args(new { id }), tx) > 0);
        }

        static DataSet Fichas(int idsucursal, DateTime fecha, Logical voucher)
        {
            // Slips and vouchers share FichaCorte and are told apart by Voucher; only active ones
            // of the cut's journal are listed.
            return Tabla("Fichas", "SELECT f.*, b.Nombre AS Banco FROM FichaCorte f JOIN Poliza pz ON pz.Id = f.IdPoliza LEFT JOIN Banco b ON b.Id = f.IdBanco WHERE " + Clave
                + " AND f.Voucher = @voucher AND f.Status = @Activo ORDER BY f.Id", new DynamicParameters(Corte(idsucursal, fecha)).Con(new { voucher }));
        }

        static DataSet Ficha(int idficha, int idsucursal, DateTime fecha, int idBanco, DateTime fechadep, string tipo, decimal importe, string referencia, decimal importec,
            Logical voucher)
        {
            // idficha 0 adds a slip and any other id rewrites that one; either way the current
            // list of the same kind comes back, so a refused change shows only as an unchanged
            // list.
            Anotar(Corte(idsucursal, fecha), "FichaCorte", (uint)idficha, (cn, tx, idPoliza) => Db.Save(new FichaCorte { Id = (uint)idficha, IdPoliza = idPoliza, IdBanco = (uint)idBanco,
                FechaDeposito = fechadep, Tipo = tipo, Importe = importe, Importec = importec, Referencia = referencia, Voucher = voucher, Status = Status.Activo }, "FichaCorte", cn, tx));
            return Fichas(idsucursal, fecha, voucher);
        }

        /// <summary>The day's settled payments of the branch by method.</summary>
        public static DataSet ObtenerCorteportiposdepagos(int idsucursal, DateTime fecha)
        {
            // Grouped by method; payments drawn from a balance have no method row and show a null
            // name.
            return Tabla("Corte", "SELECT p.IdMetodoPago, mp.Nombre AS MetodoPago, COUNT(*) AS Pagos, SUM(p.Importe) AS Importe" + PagosDelDia
                + " GROUP BY p.IdMetodoPago, mp.Nombre ORDER BY p.IdMetodoPago", Corte(idsucursal, fecha));
        }

        public static DataSet Obtenerdetallepormetodopago(int idsucursal, DateTime fecha, int idmetodopago)
        {
            return Tabla("Pagos", "SELECT p.Id, p.IdVenta, p.IdMovimiento, p.Tipo, p.Importe, p.FechaPago, p.IdBanco, b.Nombre AS Banco" + PagosDelDia
                + " AND p.IdMetodoPago = @idmetodopago ORDER BY p.Id", new DynamicParameters(Corte(idsucursal, fecha)).Con(new { idmetodopago }));
        }

        /// <summary>The cut's journal (xgenera other than 0: only the entries added by hand).</summary>
        public static DataSet Obtenervisualizarpoliza(int idsucursal, DateTime fecha, int xgenera)
        {
            return Ver(Corte(idsucursal, fecha), xgenera);
        }

        public static DataSet Obtenerfichasporcorte(int idsucursal, DateTime fecha)
        {
            return Fichas(idsucursal, fecha, Logical.No);
        }

        public static DataSet Obtenervauchersporcorte(int idsucursal, DateTime fecha)
        {
            return Fichas(idsucursal, fecha, Logical.Si);
        }

        /// <summary>The cut of the branch and day once made (consultarAutorizarcorte: once authorized); no row before.</summary>
        public static DataSet consultarRealizarcorte(int idsucursal, DateTime fecha)
        {
            // The >= test lets an authorized cut count as made as well.
            return Tabla("Corte", "SELECT * FROM Poliza pz WHERE " + Clave + " AND pz.Status >= @realizada", Corte(idsucursal, fecha));
        }

        public static DataSet consultarAutorizarcorte(int idsucursal, DateTime fecha)
        {
            return Tabla("Corte", "SELECT * FROM Poliza pz WHERE " + Clave + " AND pz.Status = @autorizada", Corte(idsucursal, fecha));
        }

        /// <summary>Makes the cut: the day's total of the branch's settled payments (a cut already made stays as it is).</summary>
        public static DataSet Realizarcorte(int idsucursal, DateTime fecha)
        {
            var clave = Corte(idsucursal, fecha);
            // Abrir makes the cut's journal when needed and its object supplies @Id; only a
            // pending cut takes the day's total, so a second call keeps the first total.
            Db.InTransaction((cn, tx) => cn.Execute("UPDATE Poliza SET Status = @realizada, RealizadoPor = @usuario, Importe = (SELECT COALESCE(SUM(p.Importe), 0)" + PagosDelDia
                + ") WHERE Id = @Id AND Status = @pendiente", Args(Abrir(cn, tx, clave)).Con(new { usuario = BMPersonal.ObtenerIdEmpleadoEnSesion(),
                    pendiente = StatusPoliza.Pendiente }), tx) > 0);
            // Returns the cut as stored, with no row when it could not be made.
            return consultarRealizarcorte(idsucursal, fecha);
        }

        /// <summary>Authorizes a cut made; from then on its slips, vouchers, entries and payment methods no longer change.</summary>
        public static DataSet Autorizarcorte(int idsucursal, DateTime fecha)
        {
            // Only a made cut is authorized; a pending one is left as it is and the result has no
            // row.
            Db.Execute("UPDATE Poliza pz SET Status = @autorizada, AutorizadoPor = @usuario WHERE " + Clave + " AND Status = @realizada",
                Args(Corte(idsucursal, fecha)).Con(new { usuario = BMPersonal.ObtenerIdEmpleadoEnSesion() }));
            return consultarAutorizarcorte(idsucursal, fecha);
        }

        public static DataSet AltaFicha(int Idsucursal, DateTime FechaInicial, int idBanco, DateTime Fechadep, string tipoficha, decimal Importe, string xrefere, decimal Importec)
        {
            return Ficha(0, Idsucursal, FechaInicial, idBanco, Fechadep, tipoficha, Importe, xrefere, Importec, Logical.No);
        }

        public static DataSet ModFicha(int idficha, int Idsucursal, DateTime FechaInicial, int idBanco, DateTime Fechadep, string tipoficha, decimal Importe, string xrefere,
            decimal Importec)
        {
            return Ficha(idficha, Idsucursal, FechaInicial, idBanco, Fechadep, tipoficha, Importe, xrefere, Importec, Logical.No);
        }

        public static bool CancelarDetalleFicha(uint id, int Idsucursal, DateTime FechaInicial)
        {
            return Cancelar("FichaCorte", id);
        }

        public static DataSet Altavaucher(int Idsucursal, DateTime FechaInicial, int idBanco, DateTime Fechadep, string tipoficha, decimal Importe, string xrefere)
        {
            return Ficha(0, Idsucursal, FechaInicial, idBanco, Fechadep, tipoficha, Importe, xrefere, 0, Logical.Si);
        }

        public static DataSet Modvaucher(int idficha, int Idsucursal, DateTime FechaInicial, int idBanco, DateTime Fechadep, string tipoficha, decimal Importe, string xrefere)
        {
            return Ficha(idficha, Idsucursal, FechaInicial, idBanco, Fechadep, tipoficha, Importe, xrefere, 0, Logical.Si);
        }

        public static bool CancelarDetallevaucher(uint id, int Idsucursal, DateTime FechaInicial)
        {
            return Cancelar("FichaCorte", id);
        }

        /// <summary>The ledger accounts of the payment methods and banks, by the start of the account (solicitud) and part of the name.</summary>
        public static DataSet Obtenercuentascontables(string solicitud, string nombre)
        {
            // UNION drops repeated account and name pairs; accounts match by prefix and names by
            // substring, and a null input is sent as empty.
            return Tabla("Cuentas", "SELECT * FROM (SELECT Cuenta, Nombre FROM MetodoPago WHERE Status = @Activo UNION SELECT Cuenta, Nombre FROM Banco WHERE Status = @Activo) c "
                + "WHERE Cuenta <> '' AND Cuenta LIKE CONCAT(@solicitud, '%') AND Nombre LIKE CONCAT('%', @nombre, '%') ORDER BY Cuenta", new { solicitud = solicitud ?? "", nombre = nombre ?? "" });
        }

        public static DataSet Altapartida(int Idsucursal, DateTime FechaInicial, string xrefere, string concepto, decimal Importe, string tipoasiento)
        {
            // The entry goes into the cut's journal with xrefere as its account and an empty
            // reference; the journal is then shown with its generated lines.
            Partida(0, Corte(Idsucursal, FechaInicial), xrefere, "", concepto, Importe, tipoasiento);
            return Obtenervisualizarpoliza(Idsucursal, FechaInicial, 0);
        }

        public static DataSet modpartida(int idpartida, int Idsucursal, DateTime FechaInicial, string xrefere, string concepto, decimal Importe, string tipoasiento)
        {
            // No key is needed: Anotar finds the journal through the entry.
            Partida((uint)idpartida, null, xrefere, null, concepto, Importe, tipoasiento);
            return Obtenervisualizarpoliza(Idsucursal, FechaInicial, 0);
        }

        public static bool Cancelarpartida(uint id, int Idsucursal, DateTime FechaInicial)
        {
            return Cancelar("PartidaPoliza", id);
        }

        /// <summary>Changes the method and bank of a settled payment of the branch's day, while its cut is not authorized.</summary>
        public static bool Modificartipopago(uint id, uint idmetodopago, uint idbanco, int Idsucursal, DateTime FechaInicial)
        {
            var clave = Corte(Idsucursal, FechaInicial);
            // Abrir locks the cut's journal, making it when needed, so an authorized cut blocks
            // the change; the payment must be settled, of that branch and of that day.
            return Db.InTransaction((cn, tx) => Abrir(cn, tx, clave).Status != StatusPoliza.Autorizada && cn.Execute("UPDATE Pago p JOIN MovimientoCaja m ON m.Id = p.IdMovimiento "
                + "SET p.IdMetodoPago = @idmetodopago, p.IdBanco = @idbanco WHERE p.Id = @id AND m.IdSucursal = @IdSucursal AND p.Status = @pagado AND p.FechaPago >= @Fecha "
                + "AND p.FechaPago < @Fecha + INTERVAL 1 DAY", Args(clave).Con(new { id, idmetodopago, idbanco }), tx) > 0);
        }

        /// <summary>The journal of the supplier payments paid on the day from the account (cheques of the folio referencia; "": any).</summary>
        public static DataSet Obtenervisualizarpolizaprov(DateTime fecha, string cuenta, string referencia, int vparam)
        {
            return Ver(Egresos(fecha, cuenta, referencia), vparam);
        }

        /// <summary>The journal of a supplier credit note (idcomprobante: its request).</summary>
        public static DataSet Obtenervisualizarpolizaprovnc(int idcomprobante, DateTime Fecha, int vparam)
        {
            return Ver(NotaCredito(idcomprobante), vparam);
        }

        static DataSet Autorizar(Poliza clave, int vparam)
        {
            // Authorizes the key's journal whatever its status, making it first when it does not
            // exist.
            Db.InTransaction((cn, tx) => cn.Execute("UPDATE Poliza SET Status = @autorizada, AutorizadoPor = @usuario WHERE Id = @Id",
                Args(Abrir(cn, tx, clave)).Con(new { usuario = BMPersonal.ObtenerIdEmpleadoEnSesion() }), tx) > 0);
            return Ver(clave, vparam);
        }

        public static DataSet autorizapolizaprovegresos(DateTime fecha, string cuenta, string referencia, int vparam)
        {
            return Autorizar(Egresos(fecha, cuenta, referencia), vparam);
        }

        public static DataSet autorizapolizaprovegresosnc(int idcomprobante, int vparam)
        {
            return Autorizar(NotaCredito(idcomprobante), vparam);
        }

        public static DataSet Altapartidaprov(DateTime tenerfecha, string xrefere, string referencia, string concepto, decimal Importe, string tipoasiento, string cuentaclave,
            string referenciaclave)
        {
            // Unlike the cut's entries, this one keeps the reference it is given.
            Partida(0, Egresos(tenerfecha, cuentaclave, referenciaclave), xrefere, referencia, concepto, Importe, tipoasiento);
            return Obtenervisualizarpolizaprov(tenerfecha, cuentaclave, referenciaclave, 0);
        }

        public static DataSet Altapartidaprovnc(string xrefere, string referencia, string concepto, decimal Importe, string tipoasiento, int idsolicitud)
        {
            Partida(0, NotaCredito(idsolicitud), xrefere, referencia, concepto, Importe, tipoasiento);
            return Obtenervisualizarpolizaprovnc(idsolicitud, DateTime.MinValue, 0);
        }

        public static DataSet modpartidaprov(int idpartida, string xrefere, string concepto, decimal Importe, string tipoasiento, string cuentaclave, string referenciaclave)
        {
            Partida((uint)idpartida, null, xrefere, null, concepto, Importe, tipoasiento);
            // The journal is shown through the edited entry itself.
            return VerDe((uint)idpartida);
        }

        public static DataSet modpartidaprovnc(int idpartida, string xrefere, string concepto, decimal Importe, string tipoasiento)
        {
            return modpartidaprov(idpartida, xrefere, concepto, Importe, tipoasiento, null, null);
        }

        public static DataSet cancelarpartidaprov(uint id)
        {
            Cancelar("PartidaPoliza", id);
            // VerDe's join does not test the entry's status, so the journal is still found through
            // the entry just cancelled.
            return VerDe(id);
        }

        public static DataSet cancelarpartidaprovnc(uint id)
        {
            return cancelarpartidaprov(id);
        }
        #endregion

        #region Contrarecibos y parcialidades
        /// <summary>
        /// Lender payments (CREDITOREAL) that are settled and on no counter-receipt yet; the same
        /// WHERE part serves the update in GuardarContrarecibo.
        /// </summary>
        const string LibresDeContrarecibo = " WHERE Tipo = @creditoreal AND Status = @pagado AND IdContrarecibo = 0", SinContrarecibo = "SELECT * FROM Pago" + LibresDeContrarecibo;

        public static Contrarecibo ObtenerContrarecibo(uint id)
        {
            return Db.PorId<Contrarecibo>("Contrarecibo", id);
        }

        public static Contrarecibos ObtenerContrarecibos(DateTime fechaInicial, DateTime fechaFinal, TipoContrarecibo tipo, Status status, uint pagina, uint registros)
        {
            var p = new DynamicParameters();
            return new Contrarecibos(Db.Query<Contrarecibo>("SELECT * FROM Contrarecibo" + Db.Filtro(p, "Fecha >= {0}", fechaInicial, "Fecha < {0}", Db.Hasta(fechaFinal),
                "Tipo = {0}", tipo, "Status = {0}", status) + " ORDER BY Id DESC", p, pagina, registros));
        }

        /// <summary>A new counter-receipt takes its payments (none named: every lender payment without one) and their total; it needs one at least.</summary>
        public static bool GuardarContrarecibo(Contrarecibo registro)
        {
            if (registro == null) return false;
            // An existing receipt is just saved; its payments and total stay as they are.
            if (registro.Id > 0) return Db.Save(registro, "Contrarecibo");
            registro.Fecha = registro.Fecha == DateTime.MinValue ? DateTime.Now : registro.Fecha;
            registro.CreadoPor = BMPersonal.ObtenerIdEmpleadoEnSesion();
            // Null or no named payments means every free lender payment is taken.
            var ids = registro.Pagos?.Select(p => p.Id).ToArray();
            // The receipt is saved first and its Id then stamps the free payments; at least one
            // must be taken, Dapper expands @ids into a list, and the total is summed back and
            // saved, so payments of 100 and 250 give 350.
            return Db.InTransaction((cn, tx) => Db.Save(registro, "Contrarecibo", cn, tx) && cn.Execute("UPDATE Pago SET IdContrarecibo = @Id" + LibresDeContrarecibo
                + (ids?.Length > 0 ? " AND Id IN @ids" : ""), Args(new { registro.Id, ids }), tx) > 0
                && (registro.Importe = cn.ExecuteScalar<decimal>("SELECT SUM(Importe) FROM Pago WHERE IdContrarecibo = @Id", registro, tx)) > 0 && Db.Save(registro, "Contrarecibo", cn, tx));
        }

        /// <summary>Cancels the counter-receipt and frees its payments.</summary>
        public static bool CancelarContrarecibo(uint id)
        {
            // Only a receipt not already cancelled changes; its payments are then freed, and the
            // >= 0 test holds even when it had none.
            return Db.InTransaction((cn, tx) => cn.Execute("UPDATE Contrarecibo SET Status = @Cancelado WHERE Id = @id AND Status <> @Cancelado", Args(new { id }), tx) > 0
                && cn.Execute("UPDATE Pago SET IdContrarecibo = 0 WHERE IdContrarecibo = @id", new { id }, tx) >= 0);
        }

        public static Pagos ObtenerUltracreditosSinContrarecibo()
        {
            return new Pagos(Db.Query<Pago>(SinContrarecibo + " ORDER BY Id", Args()));
        }

        /// <summary>The lender payments of the day without a counter-receipt.</summary>
        public static Pagos ObtenerPagosParaContrareciboTaltavel(DateTime fecha)
        {
            // The day runs from midnight of fecha to the next midnight, not included.
            return new Pagos(Db.Query<Pago>(SinContrarecibo + " AND FechaPago >= @fecha AND FechaPago < @fecha + INTERVAL 1 DAY ORDER BY Id", Args(new { fecha = fecha.Date })));
        }

        public static PagosEx ObtenerPagosPorContrarecibo(uint idContrarecibo)
        {
            // The LEFT JOINs keep payments with no method, session, branch or employee; Aplicado
            // repeats the payment date.
            return new PagosEx(Db.Query<PagoEx>("SELECT p.*, p.FechaPago AS Aplicado, mp.Nombre AS MetodoPago, s.Nombre AS Sucursal, e.Nombre AS NombreAplicado FROM Pago p "
                + "LEFT JOIN MetodoPago mp ON mp.Id = p.IdMetodoPago LEFT JOIN MovimientoCaja m ON m.Id = p.IdMovimiento LEFT JOIN Sucursal s ON s.Id = m.IdSucursal "
                + "LEFT JOIN Empleado e ON e.Id = p.ModificadoPor WHERE p.IdContrarecibo = @idContrarecibo ORDER BY p.Id", new { idContrarecibo }));
        }

        public static PagoCredito ObtenerCredito(uint id)
        {
            var c = Db.PorId<PagoCredito>("PagoCredito", id);
            // The invoice is attached only when the instalment exists.
            if (c != null) c.Comprobante = Db.PorId<Comprobante>("Comprobante", c.IdComprobante);
            return c;
        }

        /// <summary>
        /// The lender's instalments checked against the invoices (Serie-Folio) they are of: those found are valid, with the invoice and,
        /// when the instalment is already kept (same credit and reference), its id and what is paid on it; Importe: the standing ones' total.
        /// </summary>
        public static InfoPagoCredito ValidarPagosCreditos(PagosCreditos pagos)
        {
            var info = new InfoPagoCredito { Validos = new PagosCreditos(), Invalidos = new PagosCreditos() };
            // A null list gives empty lists and a total of 0.
            foreach (var pc in pagos ?? new PagosCreditos())
            {
                // The newest invoice with that series and folio that is not cancelled is taken.
                pc.Comprobante = Db.First<Comprobante>("SELECT * FROM Comprobante WHERE Serie = @Serie AND Folio = @Folio AND Status <> @cancelado ORDER BY Id DESC",
                    new { pc.Serie, pc.Folio, cancelado = StatusComprobante.Cancelado });
                pc.IdComprobante = pc.Comprobante?.Id ?? 0;
                // A stored instalment is the same one when its credit reference and reference both
                // match; its id and paid amount are then carried over.
                var previo = Db.First<PagoCredito>("SELECT * FROM PagoCredito WHERE ReferenciaCredito = @ReferenciaCredito AND Referencia = @Referencia", pc);
                pc.Id = previo?.Id ?? 0;
                pc.Monto = previo?.Monto ?? 0;
                // A cancelled instalment type forces Cancelado; otherwise a stored one keeps its
                // status and a new one is Vigente.
                pc.Status = pc.TipoCredito == TipoPagoCredito.Cancelado ? StatusPagoCredito.Cancelado : previo?.Status ?? StatusPagoCredito.Vigente;
                (pc.Comprobante == null ? info.Invalidos : info.Validos).Add(pc);
            }
            // Only standing valid instalments add their Parcialidad: valid ones of 100 Vigente and
            // 50 Cancelado give 100.
            info.Importe = info.Validos.Where(p => p.Status == StatusPagoCredito.Vigente).Sum(p => p.Parcialidad);
            return info;
        }

        /// <summary>What the instalment's linked payments paid: the total, the first payment and its date.</summary>
        static bool Recalcular(IDbConnection cn, IDbTransaction tx, uint idPagoCredito)
        {
            // The LEFT JOIN resets an instalment with no settled payment left to 0 paid, folio 0
            // and a null date; FolioPago is the lowest payment id, and the >= 0 test always holds.
            return cn.Execute("UPDATE PagoCredito c LEFT JOIN (SELECT IdPagoCredito, SUM(Importe) AS Monto, MIN(Id) AS Folio, MIN(FechaPago) AS Fecha FROM Pago WHERE "
                + "IdPagoCredito = @idPagoCredito AND Status = @pagado GROUP BY IdPagoCredito) p ON p.IdPagoCredito = c.Id SET c.Monto = COALESCE(p.Monto, 0), "
                + "c.FolioPago = COALESCE(p.Folio, 0), c.FechaPago = p.Fecha WHERE c.Id = @idPagoCredito", Args(new { idPagoCredito }), tx) >= 0;
        }

        /// <summary>Links a settled collection payment to the instalment (kept first when new); ajustarSaldo brings what the instalment shows as paid up to date. Linked, credito is the instalment as stored.</summary>
        public static bool AsignarPagoCobranzaACredito(uint idPago, PagoCredito credito, bool ajustarSaldo)
        {
            if (credito != null && credito.Status == StatusPagoCredito.Todos) credito.Status = StatusPagoCredito.Vigente;
            // A new instalment is saved first; the payment is then linked only when settled, not
            // linked to another instalment, and the instalment is standing.
            var ok = credito != null && Db.InTransaction((cn, tx) => (credito.Id > 0 || Db.Save(credito, "PagoCredito", cn, tx))
                && cn.Execute("UPDATE Pago SET IdPagoCredito = @Id WHERE Id = @idPago AND Status = @pagado AND IdPagoCredito = 0 AND EXISTS (SELECT 1 FROM PagoCredito "
                    + "WHERE Id = @Id AND Status = @vigente)", Args(new { credito.Id, idPago, vigente = StatusPagoCredito.Vigente }), tx) > 0
                && (!ajustarSaldo || Recalcular(cn, tx, credito.Id)));
            // The caller's object is overwritten with the stored instalment, so its paid amount
            // and folio show the recalculated values.
            if (ok) Db.Copiar(ObtenerCredito(credito.Id), credito);
            return ok;
        }

        public static bool EliminarPagoCobranzaDeCredito(uint idPago, uint idPagoCredito)
        {
            // Unlinks only a payment linked to that instalment, then recalculates what the
            // instalment shows as paid.
            return Db.InTransaction((cn, tx) => cn.Execute("UPDATE Pago SET IdPagoCredito = 0 WHERE Id = @idPago AND IdPagoCredito = @idPagoCredito", new { idPago, idPagoCredito }, tx) > 0
                && Recalcular(cn, tx, idPagoCredito));
        }

        public static PagoCredito CancelarPagoCredito(uint id, string observaciones)
        {
            // The instalment is cancelled whatever its status, then read back.
            Db.Execute("UPDATE PagoCredito SET Status = @cancelado, Observaciones = @observaciones WHERE Id = @id", new { id, observaciones, cancelado = StatusPagoCredito.Cancelado });
            return ObtenerCredito(id);
        }
        #endregion
    }

    /// <summary>
    /// Lets DynamicParameters take more values in a chain, as Args(...).Con(...) does.
    /// </summary>
    static class DynamicParametersExtensions
    {
        /// <summary>The parameters with those of args added.</summary>
        public static DynamicParameters Con(this DynamicParameters p, object args)
        {
            p.AddDynamicParams(args);
            return p;
        }
    }
}
