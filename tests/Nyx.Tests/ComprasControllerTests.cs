/*
 * Exercises the purchasing API end to end against the database: supplier orders, purchases and
 * their lines, processing into stock, payment plans built from a credit policy, cancellation,
 * payment authorization, prioritisation and application, batches, and removing articles from a
 * supplier. The static helpers insert suppliers, articles and policies with raw SQL. The instance
 * helpers chain the API calls in the order the service needs. A purchase is saved, then given
 * lines, then processed. Only after that are its payments authorized and paid. The tests read
 * stock back through AlmacenesController and payments through ObtenerPagosProveedor, so each
 * assertion checks state that another call produced.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using Nyx.Controllers.API;
using Nyx.DataLibrary.Common;
using Nyx.Entities;
using Nyx.Models;
using Xunit;
using static Nyx.Tests.Web;
using Mvc = Nyx.Controllers;

namespace Nyx.Tests
{
    /// <summary>Purchases (orders, purchases, supplier payments); the supplier CFDIs are in the other part.</summary>
    public partial class ComprasControllerTests
    {
        /// <summary>
        /// Built per test instance; xUnit creates a new instance for every fact, so no controller
        /// state is shared between tests.
        /// </summary>
        readonly ComprasController api = new ComprasController();

        /// <summary>
        /// The RFC comes from Unico() so that repeated calls insert distinct suppliers; callers use
        /// the returned id as IdProveedor.
        /// </summary>
        internal static uint Proveedor() { return Insertar("INSERT INTO Proveedor (Nombre, Rfc) VALUES ('p', @rfc)", new { rfc = Unico() }); }

        /// <summary>
        /// With the default 0 the article has no supplier; Compras_ArticlesLeaveTheSuppliersList
        /// passes one so the articles appear in that supplier's list.
        /// </summary>
        static uint Articulo(uint proveedor = 0) { return Insertar("INSERT INTO Articulo (Descripcion, IdProveedor) VALUES ('a', @proveedor)", new { proveedor }); }

        /// <summary>A purchase policy of pagos payments, dias apart.</summary>
        internal static uint Politica(uint pagos, uint dias)
        {
            // Inserts the Plazo and the Periodo first, inside the anonymous object, and feeds both
            // new ids to the PoliticaCredito insert, so each call creates three rows. For example,
            // Politica(3, 30) gives three payments thirty days apart.
            return Insertar("INSERT INTO PoliticaCredito (Nombre, Clase, IdPlazo, IdPeriodo) VALUES ('p', 'P', @plazo, @periodo)",
                new { plazo = Insertar("INSERT INTO Plazo (Nombre, Pagos) VALUES ('p', @pagos)", new { pagos }), periodo = Insertar("INSERT INTO Periodo (Nombre, Dias) VALUES ('p', @dias)", new { dias }) });
        }

        /// <summary>
        /// Because the field is initialized per instance, every test gets a fresh branch, and Stock
        /// reads only the movements that test made there.
        /// </summary>
        readonly uint suc = Insertar("INSERT INTO Sucursal (IdRegion, Nombre) VALUES (0, 's')");

        /// <summary>A pending purchase (16% tax, invoice of 2026-01-10) with a line of each (article, quantity, cost).</summary>
        Compra Compra(uint proveedor, uint politica, params decimal[] lineas)
        {
            // Every purchase gets a fresh invoice number from Unico(), which lets ObtenerCompras
            // and ObtenerComprasConPagosAutorizados find exactly one purchase by Factura.
            var c = api.GuardarCompra(new Compra { IdSucursal = suc, IdProveedor = proveedor, IdPolitica = politica, PorcentajeImpuesto = 16, Factura = Unico(), FechaFactura = new DateTime(2026, 1, 10) });
            // lineas is read in triples of article id, quantity and cost, with the first two cast
            // to uint. For example, (art, 1, 1000) makes one line of one unit at 1000. A length
            // that is not a multiple of three makes lineas[i + 1] or lineas[i + 2] throw.
            for (var i = 0; i < lineas.Length; i += 3)
                Assert.NotNull(api.GuardarDetalleCompra(new CompraModel { Compra = c, Detalle = new DetalleCompra { IdArticulo = (uint)lineas[i], Cantidad = (uint)lineas[i + 1], Costo = lineas[i + 2] } }));
            // Returns the purchase as read back by id rather than the object GuardarCompra
            // returned, so callers see the stored state after the lines were added.
            return api.ObtenerCompra(c.Id);
        }

        /// <summary>A processed purchase of 1000 + tax from a new supplier, its payments authorized.</summary>
        Compra PorPagar(uint pagos = 1)
        {
            // One unit at 1000 with 16% tax gives 1160, split into pagos payments thirty days
            // apart; the default gives a single payment of 1160.
            var c = Compra(Proveedor(), Politica(pagos, 30), Articulo(), 1, 1000);
            Assert.NotNull(api.ProcesarCompra(c));
            // Authorizes every payment of the purchase so that later tests can pay it;
            // unauthorized payments are refused, as the cheque test shows.
            api.AutorizarPagos(new AutorizarPagosProveedorModel { Ids = Pagos(c.Id).Select(p => p.Id).ToArray() });
            return c;
        }

        PagosProveedor Pagos(uint idCompra) { return api.ObtenerPagosProveedor(new PagosProveedoresModel { Pago = new PagoProveedor { IdCompra = idCompra } }); }

        /// <summary>
        /// The order is physical, available, fiscal, matching the uint arrays the tests compare
        /// against.
        /// </summary>
        uint[] Stock(uint art) { var e = new AlmacenesController().ObtenerExistenciasPorArticulo(suc, art); return new[] { e.Fisica, e.Disponible, e.Fiscal }; }

        [Fact]
        public void Compras_OrdersAndTheirLines_SaveSearchCancel()
        {
            Web.SignIn();
            uint prov = Proveedor(), art = Articulo();
            var orden = api.GuardarOrdenCompra(new OrdenCompra { IdSucursal = suc, IdProveedor = prov, Descripcion = "o" + Unico() });
            var linea = api.GuardarDetalleOrden(new OrdenCompraModel { Orden = orden, Detalle = new DetalleOrdenCompra { IdArticulo = art, Cantidad = 2, Costo = 100 } });
            var otra = api.GuardarDetalleOrden(new OrdenCompraModel { Orden = orden, Detalle = new DetalleOrdenCompra { IdArticulo = Articulo(), Cantidad = 1, Costo = 50 } });
            // The cancelled line of 1 × 50 stays on the order but leaves its amount, so the order
            // reads 2 × 100 = 200 with two lines.
            Assert.True(api.CancelarDetalleOrden(otra.Id));
            var leida = api.ObtenerOrden(orden.Id);
            Assert.Equal(new[] { 200m, 2 }, new[] { leida.Importe, leida.Detalles.Count });
            Assert.Equal(TipoOrdenCompra.Orden, leida.Tipo);
            Assert.Equal(linea.Id, api.ObtenerDetalleOrdenPorArticulo(orden.Id, art).Id);
            Assert.Equal(StatusOrdenCompra.Cancelada, api.ObtenerDetalleOrden(otra.Id).Status);
            Assert.Equal(2, api.ObtenerDetallesPorOrden(orden.Id).Count);
            Assert.Equal(orden.Id, api.ObtenerOrdenesCompra(new OrdenCompraModel { Orden = new OrdenCompra { IdProveedor = prov, Descripcion = orden.Descripcion } }).Single().Id);
            // The DOS search takes the folio and supplier as strings, with "0" for the supplier.
            // The order must be found by folio and carry the supplier name "p" set by Proveedor().
            var porRecibir = new OrdenCompraModelDOS { IdFolioRecibirs = orden.Id.ToString(), IdProveedorRecibirs = "0" };
            Assert.Equal("p", api.ObtenerOrdenesCompraDOS(porRecibir).Single().NombreProveedor);
            Assert.True(api.CancelarOrdenCompra(orden.Id));
            // Once the order is cancelled it no longer appears among the orders to receive.
            Assert.Empty(api.ObtenerOrdenesCompraDOS(porRecibir));
            // A cancelled order accepts no new line, and a second cancellation returns false.
            Assert.Null(api.GuardarDetalleOrden(new OrdenCompraModel { Orden = orden, Detalle = new DetalleOrdenCompra { IdArticulo = art, Cantidad = 1 } }));
            Assert.False(api.CancelarOrdenCompra(orden.Id));
        }

        [Fact]
        public void Compras_ProcessingEntersTheStockAndPlansThePaymentsFromThePolicy()
        {
            Web.SignIn();
            uint prov = Proveedor(), art = Articulo();
            var orden = api.GuardarOrdenCompra(new OrdenCompra { IdSucursal = suc, IdProveedor = prov });
            var c = api.GuardarCompra(new Compra { IdOrden = orden.Id, IdSucursal = suc, IdProveedor = prov, IdPolitica = Politica(3, 30), PorcentajeImpuesto = 16,
                Factura = Unico(), FechaFactura = new DateTime(2026, 1, 10) });
            // Four units at 250 make the only line that survives; the 9 × 9 line added next is
            // cancelled before totals are checked.
            var linea = api.GuardarDetalleCompra(new CompraModel { Compra = c, Detalle = new DetalleCompra { IdArticulo = art, Cantidad = 4, Costo = 250 } });
            api.GuardarDetalleCompra(new CompraModel { Compra = c, Detalle = new DetalleCompra { IdArticulo = art, Cantidad = 9, Costo = 9 } });
            // Cancels the line added last, so the purchase lookup by article must return the first
            // line.
            Assert.True(api.CancelarDetalleCompra(api.ObtenerDetallesPorCompra(c.Id).Last().Id));
            Assert.Equal(linea.Id, api.ObtenerDetalleCompraPorArticulo(c.Id, art).Id);
            // 4 × 250 = 1000 importe, and 16% of 1000 = 160 tax; the cancelled 81 is counted in
            // neither.
            Assert.Equal(new[] { 1000m, 160m }, new[] { api.ObtenerCompra(c.Id).Importe, api.ObtenerCompra(c.Id).Impuesto });
            Assert.Equal(StatusCompra.Procesada, api.ProcesarCompra(new Compra { Id = c.Id }).Status);
            // Processing enters the four units into physical, available and fiscal stock of this
            // test's branch.
            Assert.Equal(new uint[] { 4, 4, 4 }, Stock(art));
            var pagos = api.ObtenerInfoPagosProveedor(c.Id).Pagos;
            // 1160 / 3 = 386.666…; the first two payments round to 386.67 and the last takes the
            // remainder, 1160 − 773.34 = 386.66, so the plan sums exactly to the total.
            Assert.Equal(new[] { 386.67m, 386.67m, 386.66m }, pagos.Select(p => p.Importe));
            // Due dates fall every 30 days of the policy's period, counted from the invoice date:
            // 30, 60 and 90 days after it.
            Assert.Equal(new[] { 30, 60, 90 }, pagos.Select(p => (p.FechaProgramada - c.FechaFactura).Days));
            Assert.Equal(StatusOrdenCompra.Surtida, api.ObtenerInfoCompra(c.Id).Orden.Status);
            Assert.Equal(3, api.ObtenerRastreoCompra(c.Id).Pagos.Count);
            // A purchase that is already processed cannot be processed again.
            Assert.Null(api.ProcesarCompra(new Compra { Id = c.Id }));
            Assert.Null(api.GuardarCompra(new Compra { IdSucursal = suc, IdProveedor = prov })); // no policy to plan its payments
            // A processed purchase accepts no more lines.
            Assert.Null(api.GuardarDetalleCompra(new CompraModel { Compra = c, Detalle = new DetalleCompra { IdArticulo = art, Cantidad = 1 } }));
            // 250 is the cost on the only active line of this article, since the 9-cost line was
            // cancelled.
            Assert.Equal(250m, api.ObtenerUltimoCostoCompra(art).Costo);
            // Sets the current request's query string to this article plus a new one with no
            // purchases. ObtenerUltimosCostoCompra(null) is then expected to answer only for the
            // first.
            Web.Request("http://localhost/?ids=" + art + "," + Articulo());
            Assert.Equal(c.Id, api.ObtenerUltimosCostoCompra(null).Single().IdCompra);
            var compra = new Compra { IdProveedor = prov, Factura = c.Factura };
            Assert.Equal(c.Id, api.ObtenerCompras(new CompraModel { Compra = compra }).Single().Id);
            // A folio range from c.Id to c.Id must return just this purchase.
            Assert.Equal(c.Id, api.RecuperarCompras(new CompraModel { Compra = new Compra(), FolioInicial = c.Id, FolioFinal = c.Id }).Single().Id);
        }

        [Fact]
        public void Compras_CancelTakesTheStockOutAndCancelsThePayments_UnlessPaidOrGone()
        {
            Web.SignIn();
            var art = Articulo();
            // A purchase that was never processed can be cancelled directly.
            Assert.True(api.CancelarCompra(Compra(Proveedor(), Politica(1, 30), art, 1, 10).Id));
            var c = Compra(Proveedor(), Politica(2, 15), art, 3, 10);
            // Two payments 15 days apart are planned here, and three units enter stock.
            api.ProcesarCompra(c);
            Assert.True(api.CancelarCompra(c.Id));
            // Stock returns to zero because the unprocessed first purchase never added any.
            Assert.Equal(new uint[] { 0, 0, 0 }, Stock(art));
            Assert.All(Pagos(c.Id), p => Assert.Equal(StatusPagoProveedor.Cancelado, p.Status));
            // Cancelling an already cancelled purchase returns false.
            Assert.False(api.CancelarCompra(c.Id));
            var pagada = PorPagar();
            // 1160 pays the single payment of PorPagar in full, which blocks cancellation of that
            // purchase.
            api.AplicarPagoProveedor(new PagoCompraModel { IdPago = Pagos(pagada.Id)[0].Id, IdMetodoPago = 1, Importe = 1160 });
            Assert.False(api.CancelarCompra(pagada.Id));
            // Two units enter stock.
            var vendida = Compra(Proveedor(), Politica(1, 30), art, 2, 10);
            api.ProcesarCompra(vendida);
            var salida = new ExistenciaFisica { IdSucursal = suc, IdArticulo = art, Movimiento = TipoMovimiento.Salida, Cantidad = 1 };
            new AlmacenesController().GuardarKardexExistenciaFisica(salida);
            // One of the two units then leaves by a stock exit, so the purchase can no longer be
            // taken back out.
            Assert.True(new AlmacenesController().AplicarKardexExistenciaFisica(salida.Id));
            // The refused cancel leaves the purchase processed.
            Assert.False(api.CancelarCompra(vendida.Id));
            Assert.Equal(StatusCompra.Procesada, api.ObtenerCompra(vendida.Id).Status);
        }

        [Fact]
        public void Compras_PaymentsAuthorizedPrioritisedAndPaidOneByCheque()
        {
            Web.SignIn();
            var c = Compra(Proveedor(), Politica(2, 30), Articulo(), 1, 1000);
            api.ProcesarCompra(c);
            var pagos = Pagos(c.Id);
            // The payment is not yet authorized, so applying it fails.
            Assert.Null(api.AplicarPagoProveedor(new PagoCompraModel { IdPago = pagos[0].Id, IdMetodoPago = 1, Importe = 580 }));
            Assert.Equal(StatusPagoProveedor.Autorizado, api.AutorizarPagos(new AutorizarPagosProveedorModel { Ids = new[] { pagos[0].Id } }).Single().Status);
            // Authorizes the second payment with a scheduled date earlier than the first, which
            // puts it first in the list to prioritise.
            Assert.NotNull(api.AutorizarConCambioFecha(new PagoProveedor { Id = pagos[1].Id, FechaProgramada = new DateTime(2026, 1, 1) }));
            var autorizados = api.ObtenerAutorizadospriorizar().Where(p => p.IdCompra == c.Id).ToList();
            Assert.Equal(pagos[1].Id, autorizados[0].Id);
            autorizados[0].Prioridad = 9;
            // Giving the first-listed payment priority 9 moves pagos[0] to the head of the
            // supplier's invoices to pay.
            Assert.NotNull(api.aplicarprioridad(new PagosPrioridad(autorizados)));
            Assert.Equal(pagos[0].Id, api.Obtenerfacturasapagarporproveedor(new LocalizarComprobanteProveedorModel { IdProveedor = c.IdProveedor })[0].Id);
            Assert.Single(api.ObtenerComprasConPagosAutorizados(new CompraModel { Compra = new Compra { Factura = c.Factura }, StatusPagos = StatusPagoProveedor.Autorizado }));
            var folio = Unico();
            var pago = new PagoCompraModel { IdPago = pagos[0].Id, IdMetodoPago = 1, Importe = 500, Cheque = new ChequeProveedor { Folio = folio, Cuenta = "c1" } };
            // 500 does not cover the 580 payment (1160 / 2), so nothing is applied.
            Assert.Null(api.AplicarPagoProveedor(pago));
            pago.Importe = 580;
            Assert.Equal(c.Id, api.AplicarPagoProveedor(pago).Compra.Id);
            // Sorted by id, only the first payment carries method 1; the second keeps 0 because it
            // was never paid.
            Assert.Equal(new uint[] { 1, 0 }, Pagos(c.Id).OrderBy(p => p.Id).Select(p => p.IdMetodoPago));
            // The same payment cannot be applied twice.
            Assert.Null(api.AplicarPagoProveedor(pago));
            // The cheque is looked up by today's date, account and folio, and must carry the 580
            // paid.
            var cheque = api.ObtenerChequeProveedorPorIdPago(new ChequesProveedorPresentarModel { Fecha = DateTime.Today, Cuenta = "c1", Folio = folio }).Single();
            Assert.Equal(580m, cheque.Importe);
            Assert.Equal(cheque.Id, api.ObtenerChequeProveedorPorIdPagoprov(new ChequesProveedorPresentarModel { Folio = folio, status = StatusPagoProveedor.Autorizado }).Single().Id);
            var filtro = new PagosProveedoresModel { Pago = new PagoProveedor { IdCompra = c.Id, IdMetodoPago = 1 } };
            Assert.Single(api.ObtenerPagosProveedorTODOS(filtro));
            Assert.Single(api.ObtenerPagosProveedorTODOSMES(filtro));
        }

        [Fact]
        public void Compras_ABatchPaysEachOfItsPurchases()
        {
            Web.SignIn();
            Compra a = PorPagar(2), b = PorPagar();
            var lote = new AplicarLotePagosModel { Compras = new[] { a.Id, b.Id }, IdMetodo = 2, Importe = 2000 };
            // Purchase a has two payments of 580 and b one of 1160, 2320 in all; 2000 does not
            // cover them, so the batch is refused.
            Assert.Null(api.AplicarLotePagos(lote));
            lote.Importe = 2320;
            Assert.Equal(new[] { a.Id, b.Id }, api.AplicarLotePagos(lote).Select(c => c.Id));
            Assert.All(Pagos(a.Id).Concat(Pagos(b.Id)), p => Assert.Equal(2u, p.IdMetodoPago));
            // With every payment of a's supplier paid, no purchase of that supplier is left with
            // authorized payments.
            Assert.Empty(api.ObtenerComprasConPagosAutorizadosTODOS(new CompraModel { Compra = new Compra { IdProveedor = a.IdProveedor } }));
        }

        [Fact]
        public void Compras_ArticlesLeaveTheSuppliersList()
        {
            Web.SignIn();
            var prov = Proveedor();
            uint a = Articulo(prov), b = Articulo(prov), c = Articulo(prov);
            Assert.True(api.EliminarArticuloDelProveedor(prov, a));
            // The article belongs to prov, not to the new supplier, so the removal fails and b
            // stays listed.
            Assert.False(api.EliminarArticuloDelProveedor(Proveedor(), b));
            Assert.True(api.EliminarArticulosDelProveedor(new EliminarArticulosProveedorModel { IdProveedor = prov, Ids = new[] { b, c } }));
            // All three articles were removed, so none still points at prov.
            Assert.Equal(0, Db.First<int>("SELECT COUNT(*) FROM Articulo WHERE IdProveedor = @prov", new { prov }));
        }

        [Fact]
        public void ComprasScreens_ShowTheSignedInUser()
        {
            // A new employee login, whose nick name every screen's model must carry.
            var login = Web.NuevoEmpleado();
            Web.SignIn(login);
            var c = new Mvc.ComprasController();
            // Each action must return a ViewResult whose model is the signed-in UserProfile; the
            // cast throws if any returns another result type.
            foreach (var result in new[] { c.Cotizacion(), c.Orden(), c.Compra(), c.AplicacionPagos(), c.OrdenesPagos(), c.OrdenesPagospolizas(), c.AutorizacionPagos(), c.AutorizacionPagosMobil() })
                Assert.Equal(login, Assert.IsType<UserProfile>(((ViewResult)result).Model).NickName);
            Assert.IsType<ViewResult>(new Mvc.ContabilidadController().VerCompras());
        }
    }
}
