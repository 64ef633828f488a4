/*
 * Tests the sales API against the database, from saving a sale through delivery, cancellation and
 * tickets. Tienda builds an isolated store for each test: a new region, a branch in a given sale
 * mode, a price type, and a credit policy of a given kind linked to the branch. Its Articulo adds
 * an article priced for that region and price type, with stock at the branch. Sales are saved and
 * processed through the controller, while payments and stamped vouchers are inserted directly. The
 * assertions follow status, amounts, stock and physical movements through each step.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Mvc;
using System.Web.Routing;
using ApalachesFacturas.generacionfactura;
using Nyx.Controllers.API;
using Nyx.DataLibrary;
using Nyx.DataLibrary.Common;
using Nyx.DataLibrary.Data;
using Nyx.Entities;
using Nyx.Models;
using Nyx.Properties;
using Telnotra.Exceptions;
using Telnotra.Helpers;
using Xunit;
using static Nyx.Tests.Web;

namespace Nyx.Tests
{
    public class VentasControllerTests
    {
        readonly VentasController api = new VentasController();

        /// <summary>A branch of a new region, with a policy of the kind at a new price type.</summary>
        internal class Tienda
        {
            /// <summary>
            /// Ids of the rows the constructor builds; Articulo and Venta rely on them.
            /// </summary>
            public uint IdSucursal, IdPolitica, IdPrecio;

            public Tienda(TipoPolitica tipo = TipoPolitica.Credito, TipoVentaSucursal modo = TipoVentaSucursal.Ambos)
            {
                // A region of its own, so the article prices set below reach only this branch.
                var region = Insertar("INSERT INTO Region (Nombre) VALUES ('r')");
                IdSucursal = Insertar("INSERT INTO Sucursal (IdRegion, Nombre, TipoVenta) VALUES (@region, 's', @modo)", new { region, modo });
                IdPrecio = Insertar("INSERT INTO Precio (Nombre) VALUES ('p')");
                var forma = Insertar("INSERT INTO FormaCredito (Nombre) VALUES ('f')");
                // The policy names the price type, so sales under it take their prices from
                // IdPrecio.
                IdPolitica = Insertar("INSERT INTO PoliticaCredito (Nombre, Tipo, IdPrecio, IdFormaCredito) VALUES ('p', @tipo, @IdPrecio, @forma)", new { tipo, IdPrecio, forma });
                // Links the policy to the branch; ObtenerInformacionVentas then lists it for that
                // branch.
                Db.Execute("INSERT INTO PoliticaSucursal VALUES (@IdPolitica, @IdSucursal)", new { IdPolitica, IdSucursal });
            }

            public uint Articulo(decimal importe = 100, uint existencia = 10)
            {
                var id = Insertar("INSERT INTO Articulo (Descripcion) VALUES ('a')");
                // The price row is keyed by the branch's region, looked up from Sucursal, and by
                // the store's price type.
                Db.Execute("INSERT INTO ArticuloPrecio (IdArticulo, IdRegion, IdPrecio, Importe) SELECT @id, IdRegion, @IdPrecio, @importe FROM Sucursal WHERE Id = @IdSucursal",
                    new { id, IdPrecio, importe, IdSucursal });
                // An entry movement puts the stock at the branch, so processing and deliveries
                // have units to take.
                BMAlmacenes.GuardarExistenciaDisponible(new ExistenciaDisponible { IdArticulo = id, IdSucursal = IdSucursal, Movimiento = TipoMovimiento.Entrada, Cantidad = existencia });
                return id;
            }

            public Venta Venta(TipoVenta tipo, params DetalleVenta[] lineas)
            {
                // Saves with the store's branch and policy. Lines left at price 0 end up at the
                // price of the policy's price type, as the totals in the tests show. 601 goes in
                // as the second argument.
                return new VentasController().GuardarVenta(new Venta { Tipo = tipo, IdSucursal = IdSucursal, IdPolitica = IdPolitica, NombreCliente = "c", Detalle = new DetallesVenta(lineas) }, 601);
            }

            /// <summary>
            /// Saves a retail sale and processes it straight away, returning the processed sale.
            /// </summary>
            public Venta Procesada(params DetalleVenta[] lineas) { return new VentasController().ProcesarVenta(Venta(TipoVenta.Venta, lineas).Id); }
        }

        internal static DetalleVenta Linea(uint articulo, uint cantidad, decimal precio = 0) { return new DetalleVenta { IdArticulo = articulo, Cantidad = cantidad, Precio = precio }; }

        static uint Pago(uint idVenta, decimal importe)
        {
            // A payment of the given amount, inserted straight into the table with payment method
            // 1 and both dates set to now.
            return Insertar("INSERT INTO Pago (IdVenta, IdMetodoPago, Importe, FechaPago, FechaProgramada, ModificadoPor) VALUES (@idVenta, 1, @importe, NOW(), NOW(), 1)", new { idVenta, importe });
        }

        Venta Entregar(uint idVenta, uint articulo, uint cantidad)
        {
            // Delivers units of one article of a sale. The controller answers null when more units
            // are asked for than remain.
            return api.ProcesarEntregas(new Venta { Id = idVenta, Entregas = new Entregas { new Entrega { IdArticulo = articulo, Cantidad = cantidad } } });
        }

        /// <summary>A voucher stamped by the CFDI service, with its XML.</summary>
        static uint Comprobante(uint idVenta, decimal total)
        {
            DateTime fecha;
            // Stamps with the CFDI service for the given total, and writes a minimal XML with that
            // total where APL.XMLPath points. It then records the voucher and its stamp, so that
            // cancellation can reach both.
            var uuid = clscfd.Timbrar("XAXX010101000", total, out fecha);
            var carpeta = Path.GetFullPath(ResourceHelper.GetAppSetting("APL.XMLPath").ToString());
            Directory.CreateDirectory(carpeta);
            File.WriteAllText(carpeta + "/" + uuid + ".xml", "<cfdi:Comprobante xmlns:cfdi=\"c\" Total=\"" + total + "\" />");
            var id = Insertar("INSERT INTO Comprobante (IdVenta, Tipo, RFC, Fecha, Importe, NombreXML, Status) VALUES (@idVenta, 1, 'XAXX010101000', NOW(), @total, @xml, 1)",
                new { idVenta, total, xml = uuid + ".xml" });
            Db.Execute("INSERT INTO Timbre (IdComprobante, UUID, Fecha) VALUES (@id, @uuid, @fecha)", new { id, uuid, fecha });
            return id;
        }

        [Fact]
        public void InformacionVentas_ForTheBranchMode_RefusedKindsSayWhy()
        {
            Web.SignIn();
            var t = new Tienda(TipoPolitica.Apartado, TipoVentaSucursal.Apartados);
            // A layaway-only branch with a layaway policy, so asking for layaway lists that
            // policy. Retail is refused as not allowed for the branch mode, wholesale as an
            // unacceptable kind, and branch 0 as not found, each with its resource message.
            var info = api.ObtenerInformacionVentas(t.IdSucursal, TipoVenta.Apartado);
            Assert.Equal(t.IdPolitica, info.Politicas.Single().Id);
            Func<uint, TipoVenta, string> error = (s, k) => Assert.Throws<ApplicationException>(() => api.ObtenerInformacionVentas(s, k)).Message;
            Assert.Equal(Resources.SucursalModoVentaNoPermitido, error(t.IdSucursal, TipoVenta.Venta));
            Assert.Equal(Resources.TipoVentaNoAceptable, error(t.IdSucursal, TipoVenta.Mayoreo));
            Assert.Equal(Resources.SucursalNoLocalizada, error(0, TipoVenta.Venta));
        }

        [Fact]
        public void Venta_SavedAtPolicyPrice_ProcessTakesStock_LookUpAndSearches()
        {
            Web.SignIn();
            var t = new Tienda();
            uint a = t.Articulo(100, 5), b = t.Articulo(40);
            var v = t.Venta(TipoVenta.Venta, Linea(a, 2), Linea(b, 1));
            var pendiente = t.Venta(TipoVenta.Venta, Linea(b, 1));
            // Lines at price 0 take the region price: 2 × 100 + 1 × 40 = 240.
            Assert.Equal(240m, v.Importe);
            api.ProcesarVenta(v.Id);
            // Processing a second time answers the same PorEntregar status and takes no more
            // stock, so 5 − 2 = 3 units remain.
            Assert.Equal(StatusVenta.PorEntregar, api.ProcesarVenta(v.Id).Status);
            Assert.Equal(3u, BMAlmacenes.ObtenerExistenciaDisponible(t.IdSucursal, a));
            // A processed sale cannot be cancelled; a pending one can.
            Assert.False(api.CancelarVenta(v.Id));
            Assert.True(api.CancelarVenta(pendiente.Id));
            Assert.Equal(2, api.ObtenerInfoVenta(v.Id, false).Articulos.Count);

            var filtro = new VentaModel { Venta = new Venta { IdSucursal = t.IdSucursal } };
            // The cancelled sale still appears in the search, after v; only v goes on to
            // distribution and collection.
            Assert.Equal(new[] { v.Id, pendiente.Id }, api.ObtenerVentas(filtro).Select(x => x.Id));
            Assert.Equal(v.Id, api.ObtenerVentasParaDistribucion(filtro).Single().Id);
            Assert.Equal(v.Id, api.ObtenerVentasParaCobranza(filtro).Single().Id);
            Assert.Equal(240m, api.ObtenerVentasConSaldo(t.IdSucursal, DateTime.Today, DateTime.Today).Single().Saldo);
            // A payment of the full 240 takes v out of collection. With ConSaldo set to No, it is
            // then the one sale listed.
            Pago(v.Id, 240);
            Assert.Empty(api.ObtenerVentasParaCobranza(filtro));
            filtro.ConSaldo = Logical.No;
            Assert.Equal(v.Id, api.ObtenerVentas(filtro).Single().Id);
        }

        [Fact]
        public void Lines_SaveLookUpCancelUnits_ChangePolicyPricesAgain()
        {
            Web.SignIn();
            var t = new Tienda();
            uint a = t.Articulo(100), b = t.Articulo(20);
            var v = t.Venta(TipoVenta.Venta, Linea(a, 1));
            // Adding 3 of b at 20 to one a at 100 gives 100 + 60 = 160.
            Assert.Equal(160m, api.GuardarDetalleVenta(new VentaModel { Venta = new Venta { Id = v.Id }, Detalle = Linea(b, 3) }).Venta.Importe);
            // Saving a line for an article already on the sale replaces its quantity and uses the
            // given price, so a becomes 2 × 90 = 180.
            api.GuardarDetalleVenta(new VentaModel { Venta = new Venta { Id = v.Id }, Detalle = Linea(a, 2, 90) });
            Assert.Equal(new[] { 180m, 60m }, api.ObtenerDetallesPorVenta(v.Id).Select(l => l.Importe));
            var lb = api.ObtenerDetalleVentaPorArticulo(v.Id, b);
            // Cancelling 2 and then the last of the 3 units of b removes the line, which can no
            // longer be looked up.
            Assert.True(api.CancelarDetalleVenta(lb.Id, 2));
            Assert.True(api.CancelarDetalleVenta(lb.Id, 1));
            Assert.Null(api.ObtenerDetalleVenta(lb.Id));

            // The other store's price type has no prices for these articles, so the total falls to
            // 0. The 612 ends up as the sale's RegimenFiscal.
            var cambio = api.CambiarPolitica(v.Id, new Tienda().IdPolitica, 612).Venta;
            Assert.Equal(new[] { 0m, 612m }, new[] { cambio.Importe, cambio.RegimenFiscal });
        }

        [Fact]
        public void Layaway_FinishedOnceItsPaymentsCoverIt()
        {
            Web.SignIn();
            var t = new Tienda(TipoPolitica.Apartado);
            var v = t.Venta(TipoVenta.Apartado, Linea(t.Articulo(), 1));
            Assert.Equal(StatusVenta.Apartado, api.ProcesarVenta(v.Id).Status);
            // The article costs 100. After a payment of 60 the layaway cannot be finished and the
            // call answers null. After 40 more it is covered, and the sale moves on to
            // PorEntregar.
            Pago(v.Id, 60);
            Assert.Null(api.FinalizarApartado(v.Id));
            Pago(v.Id, 40);
            Assert.Equal(StatusVenta.PorEntregar, api.FinalizarApartado(v.Id).Status);
        }

        [Fact]
        public void Deliveries_ProcessLookUpCancel_SaleFollowsItsUnits()
        {
            Web.SignIn();
            var t = new Tienda();
            var a = t.Articulo();
            var v = t.Procesada(Linea(a, 3));
            // Asking for 4 of 3 units is refused. Delivering 1 leaves the sale PorEntregar, and
            // that delivery records a physical exit.
            Assert.Null(Entregar(v.Id, a, 4));
            Assert.Equal(StatusVenta.PorEntregar, Entregar(v.Id, a, 1).Status);
            var primera = api.ObtenerEntregasPorVenta(v.Id).Single();
            Assert.Equal(TipoMovimiento.Salida, BMAlmacenes.ObtenerExistenciaFisicaPorId(primera.IdExistenciaFisica).Movimiento);
            var entregada = Entregar(v.Id, a, 2);
            // With 1 + 2 = 3 units delivered the sale is Entregada. The unknown id 0 in the list
            // adds no deliveries.
            Assert.Equal(StatusVenta.Entregada, entregada.Status);
            Assert.Equal(2, api.ObtenerEntregasPorArticulo(v.Id, a).Count);
            Assert.Equal(2, api.ObtenerEntregasPorVentas(new[] { v.Id, 0u }).Count);

            // Cancelling the first delivery marks it cancelled and puts the sale back to
            // PorEntregar.
            Assert.True(api.CancelarEntrega(primera.Id));
            Assert.Equal(Status.Cancelado, api.ObtenerEntrega(primera.Id).Status);
            Assert.Equal(StatusVenta.PorEntregar, api.ObtenerVenta(v.Id).Status);
        }

        [Fact]
        public void Cancellation_OfTheWholeSale_VoidsEachVoucherWithItsOwnTotal_AndBringsUnitsBack()
        {
            Web.SignIn();
            var t = new Tienda();
            var a = t.Articulo(100, 5);
            var v = t.Procesada(Linea(a, 2));
            Entregar(v.Id, a, 1);
            // Two vouchers with different totals, 150 and 50.5; each must be cancelled with its
            // own total.
            uint f1 = Comprobante(v.Id, 150), f2 = Comprobante(v.Id, 50.5m);
            var c = api.ProcesarCancelacion(new Cancelacion { IdVenta = v.Id, Detalles = new DetallesCancelacion { new DetalleCancelacion { IdArticulo = a, Cantidad = 2 } } });
            Assert.Equal(StatusCancelacion.Procesada, c.Status);
            foreach (var f in new[] { f1, f2 })
            {
                // Asking the service to cancel again reports the stamp as already cancelled, which
                // shows the cancellation reached it.
                Assert.Equal("CanceladoPreviamente", clscfd.CANCELARTIMBRENuevo(DAComprobantes.ObtenerTimbre(f, null).UUID, "XAXX010101000", 0, "", "").codigo);
                Assert.Equal(Status.Cancelado, DAComprobantes.ObtenerTimbre(f, null).Status); // the local stamp too
            }
            Assert.Equal(StatusVenta.Cancelada, api.ObtenerVenta(v.Id).Status);
            // All 5 units are available again. The tracking shows only the delivery of 1 unit as a
            // physical movement.
            Assert.Equal(5u, BMAlmacenes.ObtenerExistenciaDisponible(t.IdSucursal, a));
            Assert.Equal(1u, api.ObtenerRastreoVenta(v.Id).MovimientosFisicos.Single().Cantidad);
        }

        [Fact]
        public void Cancellation_LinesLookUpList_PartOnlyKeepsVouchers_TransportOrRefusedVoidStops()
        {
            Web.SignIn();
            var t = new Tienda();
            var a = t.Articulo();
            var v = t.Procesada(Linea(a, 2));
            var f = Comprobante(v.Id, 200);
            Func<uint, DetalleCancelacionModel> linea = n => api.GuardarDetalleCancelacion(new DetalleCancelacionModel
                { Cancelacion = new Cancelacion { IdVenta = v.Id }, Detalle = new DetalleCancelacion { IdArticulo = a, Cantidad = n } });
            // Cancelling 3 of 2 units is refused and answers null.
            Assert.Null(linea(3));
            var c = linea(1).Cancelacion;
            Assert.Equal(c.Id, api.ObtenerCancelaciones(new CancelacionesModel { IdVenta = v.Id }).Single().Id);
            Assert.Equal(a, api.ObtenerDetalleCancelacion(api.ObtenerDetallesCancelacion(c.Id).Single().Id).IdArticulo);
            Assert.Equal(StatusCancelacion.Procesada, api.ProcesarCancelacion(c).Status);
            // A partial cancellation leaves the voucher stamped and the sale PorEntregar.
            Assert.Equal(StatusComprobante.Timbrado, api.ObtenerRastreoVenta(v.Id).Comprobantes.Single().Status);
            Assert.Equal(StatusVenta.PorEntregar, api.ObtenerVenta(v.Id).Status);

            var resto = linea(1).Cancelacion;
            // An open transport order with status 1, carrying a delivery of this sale, makes
            // cancelling the remaining unit throw.
            var orden = Insertar("INSERT INTO OrdenTransporte (Status) VALUES (1)");
            Db.Execute("INSERT INTO EntregaOrden (IdOrdenTransporte, Origen, IdOrigen, IdArticulo, Cantidad) VALUES (@orden, 1, @Id, 0, 1)", new { orden, v.Id });
            Assert.Throws<TelnotraException>(() => api.ProcesarCancelacion(resto));
            // Setting that order to status 4 lets the cancellation past it. The stamp's UUID is
            // now one the service refuses, though, so the call throws again and the error text is
            // stored on the cancellation.
            Db.Execute("UPDATE OrdenTransporte SET Status = 4 WHERE Id = @orden", new { orden });
            Db.Execute("UPDATE Timbre SET UUID = 'X' WHERE IdComprobante = @f", new { f });
            var error = Assert.Throws<TelnotraException>(() => api.ProcesarCancelacion(resto));
            Assert.Equal(error.Message, api.ObtenerCancelacion(resto.Id).mensaje);
            // The refused cancellation and its line can still be withdrawn, so only the first unit
            // stays cancelled on the sale line.
            Assert.True(api.CancelarDetalleCancelacion(resto.Detalles.Single().Id));
            Assert.True(api.CancelarCancelacion(resto.Id));
            Assert.Equal(1u, api.ObtenerDetalleVentaPorArticulo(v.Id, a).Cancelados);
        }

        [Fact]
        public void Dacion_ReturnedGoodsPayTheLendersCredit()
        {
            Web.SignIn();
            var t = new Tienda();
            var a = t.Articulo();
            var v = t.Procesada(Linea(a, 3));
            // A lender's credit with a balance of 300 for this sale; @Id is filled from the sale
            // object.
            Insertar("INSERT INTO CesionCliente (IdVenta, Saldo) VALUES (@Id, 300)", v);
            var m = api.GuardarDetalleCancelacionDacion(new DetalleCancelacionModel { Cancelacion = new Cancelacion { IdVenta = v.Id },
                Detalle = new DetalleCancelacion { IdArticulo = a, Cantidad = 2, Precio_dacion = 80 } });
            Assert.Equal(m.Cancelacion.Id, api.ObtenerCancelacionesDacion(new CancelacionesModel { IdVenta = v.Id }).Single().Id);
            Assert.Equal(StatusCancelacion.Procesada, api.ProcesarCancelacionDacion(m.Cancelacion).Status);
            // Two units returned at a dation price of 80 each pay 160 of the 300, leaving 140.
            // This is recorded as the sale's one CREDITOREAL payment.
            Assert.Equal(140m, BMCajas.ObtenerCreditosrealPorVenta(v.Id, StatusPagoCredito.Vigente).Saldo);
            Assert.Equal(TipoPago.CREDITOREAL, BMCajas.ObtenerPagosPorVenta(v.Id).Single().Tipo);
        }

        [Fact]
        public void CrediErp_ProspectFoundByName()
        {
            Web.SignIn();
            var paterno = Guid.NewGuid().ToString("N");
            Db.Execute("INSERT INTO CrediErpProspecto (sApellidoPaterno, sApellidoMaterno, sPrimerNombre, sCalle) VALUES (@paterno, 'M', 'Ana', 'Juárez 1')", new { paterno });
            // The prospect is found by paternal surname and first name. A maternal surname that
            // does not match gives a result with nidprospecto 0.
            Assert.Equal("Juárez 1", api.ObtenerClientescredierp(new ClientesCrediErp { Paterno = paterno, Nombre = "Ana" }).Scalle);
            Assert.Equal(0, api.ObtenerClientescredierp(new ClientesCrediErp { Paterno = paterno, Materno = "X", Nombre = "Ana" }).nidprospecto);
        }

        [Fact]
        public void Tickets_OfAPayment_FilledFromItsSale()
        {
            Web.SignIn();
            // Copies the ticket templates from the source tree into a Tickets folder under the
            // base directory.
            var raiz = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Tickets/");
            Directory.CreateDirectory(raiz);
            foreach (var f in Directory.GetFiles(raiz + "../../../../../../src/Tickets")) File.Copy(f, raiz + Path.GetFileName(f), true);
            var t = new Tienda();
            var v = t.Venta(TipoVenta.Venta, Linea(t.Articulo(), 2));
            // Two payments, 50 then 30, on a sale of 2 × 100 = 200; the tickets are for the
            // second.
            Pago(v.Id, 50);
            var pago = Pago(v.Id, 30);
            var c = new Nyx.Controllers.VentasController();
            Func<ActionResult, string> ticket = r =>
            {
                // Runs the result against a new Sitio context and reads what it wrote to its
                // Descarga response.
                var contexto = new ControllerContext(new Sitio(), new RouteData(), c);
                r.ExecuteResult(contexto);
                return Encoding.UTF8.GetString(((Descarga)contexto.HttpContext.Response).Salida.ToArray());
            };
            var venta = ticket(c.Ticket(pago));
            Assert.Contains("Venta " + v.Id.ToString().PadRight(12), venta);
            // Pagos shows only the earlier 50, and the balance is 200 − 50 − 30 = 120, each
            // right-aligned to a fixed width.
            Assert.Contains("Importe " + "200.00".PadLeft(14) + " Pagos " + "50.00".PadLeft(15), venta);
            Assert.Contains("Saldo " + "120.00".PadLeft(15), venta);
            // The layaway and commission tickets show the balance before this payment: 200 − 50 =
            // 150.
            foreach (var r in new[] { c.TicketAbonoApartado(pago), c.TicketComision(pago) }) Assert.Contains("Anterior 150.00 ", ticket(r));
            Assert.Contains("Cajero Administrador", ticket(c.TicketUltracredito(pago)));
            Assert.ThrowsAny<Exception>(() => ticket(c.Ticket(uint.MaxValue))); // no such payment: an error, not an empty ticket
        }

        [Fact]
        public void Screens_OpenWithTheirKindAndDocument()
        {
            var login = Web.NuevoEmpleado();
            Web.SignIn(login);
            var c = new Nyx.Controllers.VentasController();
            var t = new Tienda();
            var v = t.Venta(TipoVenta.Mayoreo, Linea(t.Articulo(), 1));
            var documento = (ViewResult)c.Documento(v.Id);
            // The document screen of a wholesale sale reports its kind and the sale id to preload.
            Assert.Equal(TipoVenta.MAYOREO, (TipoVenta)documento.ViewBag.Tipo);
            Assert.Equal(v.Id, (uint)documento.ViewBag.Precargar);
            // Every screen opens with the profile of the employee who signed in.
            foreach (var r in new[] { c.Menudeo(), c.MenudeoId(1), c.Mayoreo(), c.MayoreoId(1), c.Apartado(), c.ApartadoId(1), c.Cancelaciones(),
                c.CancelacionesDacion(), c.CancelarId(1), c.Monitor(), c.Rastreo(), c.RastreoId(1), c.NotasCredito() })
                Assert.Equal(login, Assert.IsType<UserProfile>(((ViewResult)r).Model).NickName);
        }
    }
}
