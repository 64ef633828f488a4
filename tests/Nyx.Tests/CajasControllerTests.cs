/*
 * Exercises the cash-register API end to end against a live database, each test building its own
 * branch so rows from other tests don't interfere. The Venta helper signs in, gives the branch a
 * credit policy and one register, opens a session and cash method, and processes a sale for a
 * customer. Aplicar and Ultra then build payment requests from the shared session, method and
 * customer fields. The tests cover scheduled payments, layaways, lender credits, customer credit
 * balances, cheques, the daily cut with its accounting entries, supplier entries, file uploads and
 * the screens.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using Nyx.Controllers.API;
using Nyx.DataLibrary.Common;
using Nyx.Entities;
using Nyx.Models;
using Xunit;
using static Nyx.Tests.Web;
using Tienda = Nyx.Tests.VentasControllerTests.Tienda;

namespace Nyx.Tests
{
    public class CajasControllerTests
    {
        readonly CajasController api = new CajasController();
        /// <summary>
        /// Set by Venta and read by Aplicar and Ultra, so a test must call Venta before using
        /// either helper.
        /// </summary>
        Tienda tienda;
        MovimientoCaja sesion;
        uint efectivo, cliente;

        /// <summary>A cashier's session at a new branch, a cash method, a customer's sale processed in pagos payments every 15 days.</summary>
        Venta Venta(decimal importe = 1000, uint pagos = 3, TipoVenta tipo = TipoVenta.Venta)
        {
            Web.SignIn();
            tienda = new Tienda();
            // Points the branch's credit policy at a new term of pagos payments and a 15-day
            // period, so with pagos = 3 payments fall on days 0, 15 and 30 after the sale.
            Db.Execute("UPDATE PoliticaCredito SET IdPlazo = @plazo, IdPeriodo = @periodo WHERE Id = @IdPolitica", new { tienda.IdPolitica,
                plazo = Insertar("INSERT INTO Plazo (Nombre, Pagos) VALUES ('p', @pagos)", new { pagos }), periodo = Insertar("INSERT INTO Periodo (Nombre, Dias) VALUES ('q', 15)") });
            // The branch gets exactly one register; ObtenerSesion then opens the session on it,
            // which the Sesion test relies on when it finds no free register.
            api.GuardarCaja(new Caja { IdSucursal = tienda.IdSucursal, Nombre = "c" });
            sesion = api.ObtenerSesion(tienda.IdSucursal);
            efectivo = api.GuardarMetodoPago(new MetodoPago { Nombre = "Efectivo", Cuenta = "101" }).Id;
            var v = new VentasController().ProcesarVenta(tienda.Venta(tipo, VentasControllerTests.Linea(tienda.Articulo(importe), 1)).Id);
            cliente = Insertar("INSERT INTO Cliente (Nombre) VALUES ('c')");
            // The customer is attached after processing, so the sale is processed without one and
            // only the payment tests see it.
            Db.Execute("UPDATE Venta SET IdCliente = @cliente WHERE Id = @Id", new { cliente, v.Id });
            return v;
        }

        /// <summary>
        /// When a credit balance is given the method is sent as 0, so the balance pays instead of
        /// cash. A rejected request comes back null, and null passes through instead of throwing.
        /// </summary>
        Pago Aplicar(uint idPago, decimal importe, uint idSaldoFavor = 0, Cheque cheque = null)
        {
            var r = api.AplicarPago(new PagoCajaModel { IdMovimiento = sesion.Id, IdPago = idPago, IdMetodoPago = idSaldoFavor > 0 ? 0 : efectivo, IdSaldoFavor = idSaldoFavor,
                Importe = importe, Cheque = cheque });
            return r?.Pagos.Single(p => p.Id == idPago);
        }

        PagoUltracreditoModel Ultra(decimal importe, uint idCredito = 0, Pago pago = null)
        {
            return new PagoUltracreditoModel { IdMovimiento = sesion.Id, IdCliente = cliente, IdCredito = idCredito, IdMetodoPago = efectivo, Importe = importe, Pago = pago };
        }

        static DataTable Tabla(DataSet ds) { return ds.Tables[0]; }

        [Fact]
        public void Catalogos_MetodosBancosCajas_SavedLookedUpListedCancelled()
        {
            Web.SignIn();
            var m = api.GuardarMetodoPago(new MetodoPago { Nombre = "Vales" });
            Assert.Contains(api.ObtenerMetodosPago(new MetodosPagoModel { Status = Status.Activo }), x => x.Id == m.Id);
            Assert.Equal(Status.Cancelado, api.CancelarMetodoPago(m.Id).Status);
            Assert.Single(api.CancelarMetodosPago(new[] { m.Id }));
            var b = api.GuardarBanco(new Banco { Nombre = "Banco", Cuenta = "103" });
            Assert.Contains(api.ObtenerBancos(Status.Activo, 0, 0), x => x.Id == b.Id);
            Assert.Equal(Status.Cancelado, api.CancelarBanco(b.Id).Status);
            Assert.Single(api.CancelarBancos(new[] { b.Id }));
            var s = Insertar("INSERT INTO Sucursal (IdRegion, Nombre) VALUES (0, 's')");
            var c = api.GuardarCaja(new Caja { IdSucursal = s, Nombre = "Caja", Serie = "A" });
            Assert.Equal(c.Id, api.ObtenerCajas(new CajasModel { IdSucursal = s, Serie = "A" }).Single().Id);
            Assert.Contains(api.ObtenerInfoCaja().Sucursales, x => x.Id == s);
            Assert.Equal(Status.Cancelado, api.CancelarCaja(c.Id).Status);
            Assert.Single(api.CancelarCajas(new[] { c.Id }));
        }

        [Fact]
        public void Sesion_OpenedOnAFreeRegister_ClosedWithItsTotal()
        {
            var v = Venta();
            Assert.Equal(sesion.Id, api.ObtenerSesion(tienda.IdSucursal).Id);
            Assert.True(api.ValidarMovimiento(api.ObtenerMovimiento(sesion.Id).Id));
            Web.SignIn();
            // The session opened by Venta holds the branch's only register, so after the next
            // SignIn no session can be opened.
            Assert.Null(api.ObtenerSesion(tienda.IdSucursal)); // its only register is taken
            Assert.False(api.ValidarMovimiento(sesion.Id));
            var pago = api.GenerarPagos(v.Id)[0];
            Assert.NotNull(Aplicar(pago.Id, 50));
            // Closing requires the session's own register; the neighbouring id is refused.
            Assert.False(api.CerrarMovimiento(sesion.Id, sesion.IdCaja + 1));
            Assert.True(api.CerrarMovimiento(sesion.Id, sesion.IdCaja));
            // The closed session's total is just the 50 applied in it.
            Assert.Equal(50m, api.ObtenerMovimientos(new MovimientosCajaModel { IdSucursal = tienda.IdSucursal, Status = StatusCaja.Cerrada }).Single().Importe);
            // A closed session no longer accepts payments.
            Assert.Null(Aplicar(api.ObtenerPagosPorVenta(v.Id).First(p => p.Status == StatusPago.EnEspera).Id, 10));
        }

        [Fact]
        public void GenerarPagos_TheTermsPaymentsEveryPeriod_LastTakesTheCents()
        {
            var v = Venta();
            var pagos = api.GenerarPagos(v.Id);
            // 1000 / 3 rounds to 333.33 for the first two; the last takes the remainder, 1000 −
            // 666.66 = 333.34.
            Assert.Equal(new[] { 333.33m, 333.33m, 333.34m }, pagos.Select(p => p.Importe));
            Assert.Equal(v.FechaVenta.Date.AddDays(30), pagos[2].FechaProgramada);
            // Generating again returns the existing three instead of adding three more.
            Assert.Equal(3, api.GenerarPagos(v.Id).Count);
            Assert.Null(api.GenerarPagos(tienda.Venta(TipoVenta.Venta, VentasControllerTests.Linea(tienda.Articulo(), 1)).Id)); // not processed
        }

        [Fact]
        public void AplicarPago_APartLeavesTheRestScheduled_PaidWholeTheSaleIsCollected()
        {
            var v = Venta(300, 1);
            var pago = api.GenerarPagos(v.Id).Single();
            // 301 exceeds the 300 owed, so the request is refused.
            Assert.Null(Aplicar(pago.Id, 301));
            // A partial 100 marks this payment Pagado and leaves a new EnEspera payment for the
            // remaining 200.
            Assert.Equal(StatusPago.Pagado, Aplicar(pago.Id, 100).Status);
            var resto = api.ObtenerPagosPorVenta(v.Id).Single(p => p.Status == StatusPago.EnEspera);
            Assert.Equal(200m, resto.Importe);
            Assert.Null(Aplicar(pago.Id, 100)); // already paid
            Assert.NotNull(Aplicar(resto.Id, 200));
            var info = api.ObtenerInfoPagos(v.Id, sesion.Id);
            // Once the 300 is paid in full, the sale is marked collected with a zero balance.
            Assert.Equal(Logical.Si, info.Venta.Cobrada);
            Assert.Equal(0m, info.Ventac.Saldo);
        }

        [Fact]
        public void Pagos_UnappliedInTheirSession_Swapped_CollectedOnDelivery_Cancelled()
        {
            var v = Venta();
            var pagos = api.GenerarPagos(v.Id);
            Aplicar(pagos[0].Id, pagos[0].Importe);
            // A payment can only be unapplied in the session where it was applied.
            Assert.Null(api.DesaplicarPago(pagos[0].Id, sesion.Id + 1));
            Assert.Equal(StatusPago.EnEspera, api.DesaplicarPago(pagos[0].Id, sesion.Id).Pagos.Single(p => p.Id == pagos[0].Id).Status);
            // Swapping exchanges scheduled dates: the first payment takes the second's.
            Assert.Equal(pagos[1].FechaProgramada, api.IntercambiarPago(pagos[0].Id, pagos[1].Id).Single(p => p.Id == pagos[0].Id).FechaProgramada);
            var orden = Insertar("INSERT INTO OrdenTransporte (Status) VALUES (1)");
            // One delivery line on a transport order ties the sale to it, so its pending payments
            // become collectable on delivery.
            Db.Execute("INSERT INTO EntregaOrden (IdOrdenTransporte, Origen, IdOrigen, IdArticulo, Cantidad) VALUES (@orden, 1, @Id, 1, 1)", new { orden, v.Id });
            Assert.Equal(3, api.ObtenerPagosPorCobrarParaOrdenTransporte(orden).Count);
            // Collecting on delivery marks the payment Cobrado, and it still counts until it is
            // cancelled; after that only two remain.
            Assert.Equal(StatusPago.Cobrado, api.CobrarAlEntregar(sesion.Id, pagos[2].Id, efectivo, pagos[2].Importe).Pagos.Single(p => p.Id == pagos[2].Id).Status);
            Assert.Equal(StatusPago.Cancelado, api.CancelarPago(pagos[2].Id, "error").Status);
            Assert.Equal(2, api.ObtenerPagosPorCobrarParaOrdenTransporte(orden).Count);
        }

        [Fact]
        public void GenerarPagoApartado_UpToWhatTheLayawayOwes()
        {
            var v = Venta(500, 1, TipoVenta.Apartado);
            Assert.Equal(StatusVenta.Apartado, v.Status);
            Func<decimal, Pago> abonar = i => api.GenerarPagoApartado(new PagoApartadoModel { IdMovimiento = sesion.Id, Pago = new Pago { IdVenta = v.Id, IdMetodoPago = efectivo, Importe = i } });
            Assert.Equal(StatusPago.Pagado, abonar(300).Status);
            // 300 of the 500 layaway is paid, so only 200 is owed; 201 is refused and exactly 200
            // is accepted.
            Assert.Null(abonar(201));
            Assert.NotNull(abonar(200));
        }

        [Fact]
        public void Ultracredito_PaymentsOfTheLendersCredit_LowerItsBalance()
        {
            var v = Venta();
            var credito = Insertar("INSERT INTO CesionCliente (IdVenta, Saldo) VALUES (@Id, 1000)", v);
            var m = Ultra(400);
            m.IdMetodoPagoCargo = m.IdMetodoPagoComision = efectivo;
            m.ImporteCargo = 30;
            m.ImporteComision = 10;
            // One request yields a payment per amount: the credit itself, the 30 charge and the 10
            // commission, in that order.
            var pagos = api.GenerarPagoUltracredito(m);
            Assert.Equal("CREDITOREAL INTERESMORA COMISION", string.Join(" ", pagos.Select(p => p.Tipo)));
            // Passing a Pago with no credit id applies it as a CREDITOREAL payment of its own
            // amount.
            Assert.Contains(api.AplicarPagoUltracredito(Ultra(0, 0, new Pago { IdVenta = v.Id, IdMetodoPago = efectivo, Importe = 100 })), p => p.Importe == 100 && p.Tipo == TipoPago.CREDITOREAL);
            // The 1000 balance, lowered by the 400 and the 100, stands at 500, so 501 is refused
            // and 500 clears it to zero.
            Assert.Null(api.AplicarPagoUltracreditoImporte(Ultra(501, credito)));
            Assert.NotNull(api.AplicarPagoUltracreditoImporte(Ultra(500, credito)));
            Assert.Equal(0m, Db.First<decimal>("SELECT Saldo FROM CesionCliente WHERE Id = @credito", new { credito }));
            // Only the 10 commission is listed as not yet invoiced.
            Assert.Equal(10m, api.ObtenerComisionesSinFacturar(tienda.IdSucursal).Single().Importe);
        }

        [Fact]
        public void SaldosAFavor_SpentOnTheCustomersPayments_RefundAuthorizedAndPaidBack()
        {
            var v = Venta(300, 1);
            var s = api.GuardarSaldoAFavor(new SaldoAFavor { IdCliente = cliente, Importe = 250 });
            Assert.Equal(250m, api.ObtenerSaldoAFavor(s.Id).Saldo);
            var ajeno = api.GuardarSaldoAFavor(new SaldoAFavor { IdCliente = cliente + 1000, Importe = 250 });
            var pago = api.GenerarPagos(v.Id).Single();
            // The balance belongs to another customer than the sale's, so it can't pay this sale.
            Assert.Null(Aplicar(pago.Id, 100, ajeno.Id));
            // 251 exceeds the 250 balance.
            Assert.Null(Aplicar(pago.Id, 251, s.Id));
            Assert.NotNull(Aplicar(pago.Id, 100, s.Id));
            // Spending 100 of the 250 leaves 150.
            Assert.Equal(150m, api.ObtenerSaldosAFavorPorCliente(cliente).Single().Saldo);
            // A refund is limited to the remaining 150.
            Assert.False(api.AutorizarDevolucionSaldoFavor(s.Id, 151));
            Assert.True(api.AutorizarDevolucionSaldoFavor(s.Id, 50));
            Assert.Equal(s.Id, api.ObtenerSaldosAFavorParaDevolucion(cliente).Single().Id);
            Assert.True(api.DevolverSaldoAFavor(s.Id, sesion.Id));
            // The authorized refund is paid back once; a second try is refused.
            Assert.False(api.DevolverSaldoAFavor(s.Id, sesion.Id));
            Assert.Equal(100m, api.ObtenerSaldoAFavor(s.Id).Saldo);
            api.CancelarPago(pago.Id, "x");
            // Cancelling the payment gives its 100 back to the balance: 100 + 100 = 200.
            Assert.Equal(200m, api.ObtenerSaldoAFavor(s.Id).Saldo);
            Assert.True(api.CancelarSaldoAFavor(s.Id));
            Assert.DoesNotContain(api.ObtenerSaldosAFavor(new PagosModel { Status = Status.Activo }), x => x.Id == s.Id);
        }

        [Fact]
        public void Cheques_KeptWithTheirPayment_SearchedDeleted_ReturnedOnesUnapplied()
        {
            var v = Venta(300, 1);
            var pago = api.GenerarPagos(v.Id).Single();
            // A random folio keeps DesaplicarPagosCheques from touching cheques made by other
            // runs.
            var folio = Guid.NewGuid().ToString("N").Substring(0, 10);
            Aplicar(pago.Id, 300, 0, new Cheque { Folio = folio, IdBanco = 7 });
            var cheque = api.ObtenerChequesPorVenta(v.Id).Single();
            Assert.Equal(cheque.Id, api.ObtenerCheques(new BuscarChequesModel { IdPago = pago.Id }).Single().Id);
            // Unapplying by folio returns the payment to EnEspera and cancels its cheque.
            api.DesaplicarPagosCheques(folio);
            Assert.Equal(StatusPago.EnEspera, api.ObtenerPago(pago.Id).Status);
            Assert.Equal(Status.Cancelado, api.ObtenerCheque(cheque.Id).Status);
            var suelto = api.GuardarCheque(new Cheque { Folio = "s" });
            Assert.True(api.EliminarCheque(suelto.Id));
            var proveedor = Insertar("INSERT INTO Proveedor (Nombre) VALUES ('p')");
            Db.Execute("INSERT INTO ChequeProveedor (IdProveedor, Folio, Fecha, Importe) VALUES (@proveedor, 'P1', NOW(), 90)", new { proveedor });
            Assert.Equal("P1", api.ObtenerChequesPorproveedor(proveedor).Single().Folio);
        }

        [Fact]
        public void PolizasSeguro_OfASale_SavedSearchedCancelled()
        {
            var v = Venta();
            // Putting the sale id in the beneficiary makes the search below match this policy
            // only.
            var p = api.GuardarPolizaSeguro(new PolizaSeguro { IdVenta = v.Id, Beneficiario = "Maria " + v.Id, Importe = 120 });
            Assert.Equal(p.Id, api.ObtenerPolizasSeguro(new PolizaSeguro { Beneficiario = "Maria " + v.Id }).Single().Id);
            Assert.Equal(p.Id, api.ObtenerPolizaSeguroPorVenta(v.Id).Id);
            Assert.Equal(Status.Cancelado, api.CancelarPolizaSeguro(p.Id).Status);
            // A cancelled policy is no longer returned for its sale.
            Assert.Null(api.ObtenerPolizaSeguroPorVenta(v.Id));
        }

        [Fact]
        public void Corte_OfTheDay_ByMethod_SlipsVouchersEntries_ThenMadeAuthorizedAndClosed()
        {
            var v = Venta();
            var pagos = api.GenerarPagos(v.Id);
            var tarjeta = api.GuardarMetodoPago(new MetodoPago { Nombre = "Tarjeta", Cuenta = "102" }).Id;
            Aplicar(pagos[0].Id, 300);
            Aplicar(pagos[1].Id, 200);
            int s = (int)tienda.IdSucursal;
            var hoy = DateTime.Today;
            var corte = Tabla(api.ObtenerCorteportiposdepagos(s, hoy)).Rows[0];
            // The count comes back as a long column, hence 2L; 300 + 200 applied in cash gives
            // 500.
            Assert.Equal(2L, corte["Pagos"]);
            Assert.Equal(500m, corte["Importe"]);
            // Moving the 200 payment to the card method is allowed while the cut is open.
            Assert.True(api.Modificartipopago(pagos[1].Id, tarjeta, 0, s, hoy));
            Assert.Equal(pagos[1].Id, Convert.ToUInt32(Tabla(api.Obtenerdetallepormetodopago(s, hoy, (int)tarjeta)).Rows[0]["Id"]));
            var ficha = Convert.ToInt32(Tabla(api.AltaFicha(s, hoy, 0, hoy, "EFECTIVO", 300, "D1", 0)).Rows[0]["Id"]);
            Assert.Equal(310m, Tabla(api.ModFicha(ficha, s, hoy, 0, hoy, "EFECTIVO", 310, "D1", 0)).Rows[0]["Importe"]);
            var voucher = Convert.ToUInt32(Tabla(api.Altavaucher(s, hoy, 0, hoy, "CREDITO", 200, "V1")).Rows[0]["Id"]);
            Assert.True(api.CancelarDetallevaucher(voucher, s, hoy));
            Assert.Empty(Tabla(api.Obtenervauchersporcorte(s, hoy)).Rows);
            // Adding an entry returns the whole entry set, keyed here by account: 101 cash 300,
            // 102 card 200, and the blank-account row with the 500 total.
            var poliza = Tabla(api.Altapartida(s, hoy, "601", "Redondeo", 0.5m, "Cargo")).Rows.Cast<DataRow>().ToDictionary(r => r["Cuenta"].ToString());
            Assert.Equal(new[] { 300m, 200m, 500m }, new[] { "101", "102", "" }.Select(k => (decimal)poliza[k]["Importe"]));
            var partida = Convert.ToInt32(poliza["601"]["Id"]);
            Assert.Contains(Tabla(api.modpartida(partida, s, hoy, "602", "Ajuste", 1, "Abono")).Rows.Cast<DataRow>(), r => r["Cuenta"].ToString() == "602");
            Assert.Single(Tabla(api.Obtenervisualizarpoliza(s, hoy, 1)).Rows);

            Assert.Empty(Tabla(api.Autorizarcorte(s, hoy)).Rows); // not made yet
            // Making the cut records the day's 500 total; only after this does authorizing return
            // a row.
            Assert.Equal(500m, Tabla(api.Realizarcorte(s, hoy)).Rows[0]["Importe"]);
            Assert.Empty(Tabla(api.consultarAutorizarcorte(s, hoy)).Rows);
            Assert.Equal((int)StatusPoliza.Autorizada, Tabla(api.Autorizarcorte(s, hoy)).Rows[0]["Status"]);
            Assert.Single(Tabla(api.consultarRealizarcorte(s, hoy)).Rows);
            // Once the cut is authorized, changing methods and cancelling its entries or slips is
            // refused.
            Assert.False(api.Modificartipopago(pagos[1].Id, efectivo, 0, s, hoy));
            Assert.False(api.Cancelarpartida((uint)partida, s, hoy));
            Assert.False(api.CancelarDetalleFicha((uint)ficha, s, hoy));
            Assert.False(api.Cancelarpartida(0, s, hoy)); // 0 is no entry, not a new one
            // A new slip can still be added after authorization.
            Assert.Single(Tabla(api.AltaFicha(s, hoy, 0, hoy, "EFECTIVO", 1, "D2", 0)).Rows);
            // Looks up by account and name prefix; "Efec" finds the cash method saved with account
            // 101.
            Assert.Equal("Efectivo", Tabla(api.ObtenerClientesCredito("101", "Efec")).Rows[0]["Nombre"]);
        }

        [Fact]
        public void PolizasProveedor_PaymentsAndCreditNotes_EntriesUntilAuthorized()
        {
            Web.SignIn();
            var proveedor = Insertar("INSERT INTO Proveedor (Nombre, Rfc) VALUES ('p', 'PRO010101AAA')");
            // A unique account keeps this test's supplier entries apart from those of other runs.
            var cuenta = Unico();
            var cheque = Insertar("INSERT INTO ChequeProveedor (IdProveedor, Folio, Cuenta, Fecha, Importe) VALUES (@proveedor, 'F1', @cuenta, NOW(), 900)", new { proveedor, cuenta });
            var solicitud = (int)Insertar("INSERT INTO SolicitudNotaCredito (IdProveedor, Fecha) VALUES (@proveedor, NOW())", new { proveedor });
            // Two supplier payments: the 900 paid by the cheque above and the 80 tied to the
            // credit-note request.
            Db.Execute("INSERT INTO PagoProveedor (IdCompra, IdProveedor, Importe, FechaProgramada, FechaPago, IdMetodoPago, IdCheque, IdSolicitud, Tipo, Status) VALUES "
                + "(4e9, @proveedor, 900, NOW(), NOW(), 1, @cheque, 0, 1, 2), (4e9, @proveedor, 80, NOW(), NOW(), 1, 0, @solicitud, 2, 2)", new { proveedor, cheque, solicitud });
            var hoy = DateTime.Today;
            // Row 1 is the cheque's 900 posted as Abono.
            var egresos = Tabla(api.Obtenervisualizarpolizaprov(hoy, cuenta, "F1", 0)).Rows;
            Assert.Equal("Abono", egresos[1]["TipoAsiento"]);
            Assert.Equal(900m, egresos[1]["Importe"]);
            // The new entry comes back as the third row, after the two built from the payment.
            var partida = Convert.ToInt32(Tabla(api.Altapartidaprov(hoy, "701", "R", "Comisión", 12, "Cargo", cuenta, "F1")).Rows[2]["Id"]);
            Assert.Equal(13m, Tabla(api.modpartidaprov(partida, "701", "Comisión", 13, "Cargo", cuenta, "F1")).Rows[2]["Importe"]);
            Assert.Single(Tabla(api.autorizarpolizaprovegresos(hoy, cuenta, "F1", 1)).Rows);
            // After authorization, cancelling the entry leaves all three rows.
            Assert.Equal(3, Tabla(api.cancelarpartidaprov((uint)partida)).Rows.Count); // authorized: it stays

            Assert.Equal(80m, Tabla(api.Obtenervisualizarpolizaprovnc(solicitud, hoy, 0)).Rows[0]["Importe"]);
            var nc = Convert.ToInt32(Tabla(api.Altapartidaprovnc("801", "NC", "IVA", 11, "Cargo", solicitud)).Rows[2]["Id"]);
            Assert.Equal("802", Tabla(api.modpartidaprovnc(nc, "802", "IVA", 11, "Cargo")).Rows[2]["Cuenta"]);
            // The credit-note entries are not authorized yet, so cancelling removes the added row
            // and leaves two.
            Assert.Equal(2, Tabla(api.cancelarpartidaprovnc((uint)nc)).Rows.Count);
            Assert.Equal(2, Tabla(api.autorizarpolizaprovegresosnc(solicitud, 0)).Rows.Count);
        }

        [Fact]
        public async Task ValidarPagosCreditos_UploadedFile_SkipsHeaderAndShortRows_ChecksTheInvoices()
        {
            Web.SignIn();
            // Setting the folio to the row's own id makes it unique across runs, so the upload's
            // rows match only this invoice.
            var folio = Insertar("INSERT INTO Comprobante (Tipo, Serie, Folio, Fecha, Status) VALUES (1, 'Z', 0, NOW(), 1); UPDATE Comprobante SET Folio = Id WHERE Id = LAST_INSERT_ID()");
            var csv = "id, folioParcial, Serie, FolioFactura, fechaCobro, vencimiento, RefCredito, monto, Parcialidad, TipoPago\n"
                + $"R1, 6, Z, {folio}, 13/12/2026, 30/12/2026, CR, 500.00, \"1,250.00\", PARCIALIDAD\ncorta, 1\n"
                + $"R2, 7, Z, {folio}, 13/12/2026, 30/01/2027, CR, 9.00, 9.00, CANCELADO\nR3, 8, Z, 0, 13/12/2026, 28/02/2027, CR, 1.00, 1.00, LIQUIDACION\n";
            var info = await new CajasController { Request = Subir(csv, "p.csv") }.ValidarPagosCreditos();
            Assert.Equal(new[] { "R1", "R2" }, info.Validos.Select(p => p.Referencia));
            // The total is R1's quoted "1,250.00" instance amount, read with its thousands
            // separator; R2 is CANCELADO and adds nothing, so the total is 1250, not 1259.
            Assert.Equal(1250m, info.Importe);
            Assert.Equal("CR", info.Validos[0].ReferenciaCredito);
            Assert.Equal(StatusPagoCredito.Cancelado, info.Validos[1].Status);
            Assert.Equal("R3", info.Invalidos.Single().Referencia);
            // Re-checking a list already read keeps R1 valid.
            Assert.Equal("R1", api.ValidarPagosCreditosProcesados(new PagosCreditos(info.Validos.Take(1))).Validos.Single().Referencia);
        }

        [Fact]
        public async Task ProcesarSPEI_ReadsTheUploadedTransfer()
        {
            Web.SignIn();
            var xml = "<SPEI_Tercero FechaOperacion=\"2026-12-13\"><Beneficiario BancoReceptor=\"B1\" Cuenta=\"0123\" MontoPago=\"1500.5\" />"
                + "<Ordenante BancoEmisor=\"B2\" Cuenta=\"9876\" /></SPEI_Tercero>";
            var spei = await new CajasController { Request = Subir(xml, "s.xml") }.ProcesarSPEI();
            // The operation date is returned as text, day first.
            Assert.Equal("13/12/2026", spei.FechaOperacion);
            Assert.Equal(1500.5, spei.MontoPago);
        }

        [Fact]
        public void Contrarecibos_GroupLenderPayments_CancelFreesThem_PaymentsLinkedToInstalments()
        {
            var v = Venta();
            Insertar("INSERT INTO CesionCliente (IdVenta, Saldo) VALUES (@Id, 1000)", v);
            var pagos = api.GenerarPagoUltracredito(Ultra(400));
            // The fresh lender payment is offered for today's delivery receipt.
            Assert.Contains(api.ObtenerPagosParaContrareciboTaltavel(DateTime.Today), p => p.Id == pagos[0].Id);
            var c = api.GuardarContrarecibo(new Contrarecibo { Tipo = TipoContrarecibo.ContrarecibosLogra, Pagos = pagos });
            Assert.Equal(400m, api.ObtenerContrarecibo(c.Id).Importe);
            Assert.Equal("Efectivo", api.ObtenerPagosPorContrarecibo(c.Id).Single().MetodoPago);
            Assert.Contains(api.ObtenerContrarecibos(new BuscarContrarecibosModel { Tipo = TipoContrarecibo.ContrarecibosLogra }), x => x.Id == c.Id);
            // Payments already on a receipt can't be grouped again.
            Assert.Null(api.GuardarContrarecibo(new Contrarecibo { Tipo = TipoContrarecibo.ContrarecibosLogra, Pagos = pagos }));
            Assert.True(api.CancelarContrarecibo(c.Id));
            // Cancelling the receipt frees its payments.
            Assert.Contains(api.ObtenerUltracreditosSinContrarecibo(), p => p.Id == pagos[0].Id);

            var credito = api.AsignarPagoCobranzaACredito(new PagoCreditoModel { IdPago = pagos[0].Id, AjustarSaldo = true,
                Credito = new PagoCredito { Referencia = "R", ReferenciaCredito = "CR", FechaVencimiento = DateTime.Today, Parcialidad = 500 } });
            Assert.Equal(credito.Id, api.ObtenerPago(pagos[0].Id).IdPagoCredito);
            // Removing the only payment leaves the credit with nothing paid against it.
            Assert.Equal(0m, api.EliminarPagoCobranzaDeCredito(new PagoCreditoModel { IdPago = pagos[0].Id, IdPagoCredito = credito.Id }).Monto);
            Assert.Equal(StatusPagoCredito.Cancelado, api.CancelarPagoCredito(credito.Id, "x").Status);
            // A cancelled credit no longer accepts payments.
            Assert.Null(api.AsignarPagoCobranzaACredito(new PagoCreditoModel { IdPago = pagos[0].Id, Credito = credito }));
        }

        [Fact]
        public void Avisos_OrdersOfNewCredit_CommissionsOfAVoucher_PaymentSms()
        {
            Web.SignIn();
            // A random request code makes the lookup by code find only this order.
            var solicitud = Guid.NewGuid().ToString("N");
            cliente = Insertar("INSERT INTO Cliente (Nombre) VALUES ('c')");
            Insertar("INSERT INTO Ordennuevocredito (Solicitud, IdCliente, Fecha) VALUES (@solicitud, @cliente, NOW())", new { solicitud, cliente });
            Assert.Equal(cliente, api.Obtenerordennuevocredito(solicitud).IdCliente);
            Assert.Equal(solicitud, api.Obtenerordennuevocreditoporcliente(cliente).Solicitud);
            var comprobante = Insertar("INSERT INTO Comprobante (Tipo, Fecha) VALUES (1, NOW())");
            Db.Execute("INSERT INTO Pago (IdVenta, Tipo, Importe, FechaPago, FechaProgramada, IdComprobante) VALUES (0, 5, 7, NOW(), NOW(), @comprobante)", new { comprobante });
            // The payment linked to the voucher is reported with its 7.
            Assert.Equal(7m, api.ObtenerComisionesPorComprobante(comprobante).Single().Importe);
            // Ticks give a phone number no other run uses, so exactly one SMS file starts with it.
            var telefono = DateTime.Now.Ticks.ToString();
            Assert.True(api.Mandarsms(telefono, 1500.5m));
            // The SMS is written to a file under App_Data/Sms that starts with the phone number,
            // the amount formatted with a thousands separator and two decimals.
            Assert.Contains("$1,500.50", Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory + "/App_Data/Sms").Select(File.ReadAllText).Single(t => t.StartsWith(telefono)));
        }

        [Fact]
        public void Screens_ShowTheUser_CutAndReceiptsSayTheirVariant()
        {
            var login = Web.NuevoEmpleado();
            Web.SignIn(login);
            var c = new Nyx.Controllers.CajasController();
            // Every screen's model is the signed-in employee's profile.
            foreach (var r in new[] { c.Pagos(), c.SaldosAFavor(), c.Facturacion(), c.Corte(), c.corteconta(), c.Ultracreditos(), c.CobranzaLogra() })
                Assert.Equal(login, Assert.IsType<UserProfile>(((ViewResult)r).Model).NickName);
            Assert.Equal("SI", (string)((ViewResult)c.corteconta()).ViewBag.Corteconta);
            var logra = (ViewResult)c.CobranzaLogra();
            // CobranzaLogra reuses the Ultracreditos view and tells it apart through ViewBag.Tipo.
            Assert.Equal("Ultracreditos", logra.ViewName);
            Assert.Equal(TipoContrarecibo.ContrarecibosLogra, (TipoContrarecibo)logra.ViewBag.Tipo);
            Assert.Equal(TipoContrarecibo.ContrarecibosReals, (TipoContrarecibo)((ViewResult)c.Ultracreditos()).ViewBag.Tipo);
        }
    }
}
