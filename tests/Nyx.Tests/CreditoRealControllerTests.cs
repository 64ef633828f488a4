/*
 * Exercises the lender-credit API. It covers finding and tracking credits, receiving and rejecting
 * their paperwork, and grouping received credits into receipts. It also covers loading the
 * lender's cession and instalment files, applying and reversing credit balances, and filing
 * paperwork in warehouses, shelves, boxes and envelopes. Every test builds its own credit with
 * Credito(), which inserts a branch, policy, customer, sale, scheduled payment and credit row in
 * raw SQL. The tests then check the controller's reads and status changes against those rows. The
 * file uploads go through Subir on a fresh controller so that the request carries the file.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using Nyx.Controllers.API;
using Nyx.DataLibrary;
using Nyx.DataLibrary.Common;
using Nyx.Entities;
using Nyx.Models;
using Xunit;
using static Nyx.Tests.Web;

namespace Nyx.Tests
{
    public class CreditoRealControllerTests
    {
        readonly CreditoRealController api = new CreditoRealController();

        /// <summary>A customer's sale with one scheduled payment and its lender credit, in a new branch and policy: invoice CR-n, reference Rn (n: the sale's id).</summary>
        CreditoRealVenta Credito(decimal importe = 1000)
        {
            // A new branch and policy per credit keep searches by branch or policy limited to this
            // credit.
            uint s = Insertar("INSERT INTO Sucursal (IdRegion, Nombre) VALUES (0, 'cr')"), p = Insertar("INSERT INTO PoliticaCredito (Nombre) VALUES ('cr')");
            // One batch inserts the customer and then the sale, with LAST_INSERT_ID() supplying
            // the new customer's id.
            var v = Insertar("INSERT INTO Cliente (Nombre) VALUES ('c'); INSERT INTO Venta (Tipo, IdSucursal, IdCliente, IdPolitica, FechaVenta, Importe, Status) "
                + "VALUES (1, @s, LAST_INSERT_ID(), @p, NOW(), @importe, 4)", new { s, p, importe });
            // The payment and the credit row share the sale id; the credit's folio is that id and
            // its reference is "R" followed by it. The id Insertar returns is passed to
            // ObtenerCredito as the credit's id.
            return api.ObtenerCredito(Insertar("INSERT INTO Pago (IdVenta, Importe, FechaPago, FechaProgramada, Status) VALUES (@v, @importe, NOW(), NOW(), 3); "
                + "INSERT INTO CreditoRealVenta (IdVenta, IdSucursal, IdPolitica, Serie, Folio, Referencia, Importe) VALUES (@v, @s, @p, 'CR', @v, CONCAT('R', @v), @importe)",
                new { v, s, p, importe }));
        }

        static uint Factura(CreditoRealVenta c)
        {
            // An invoice in series CR with the credit's folio, so the credit can be found by
            // invoice and its instalments attached.
            return Insertar("INSERT INTO Comprobante (IdVenta, Tipo, Serie, Folio, Fecha, Status) VALUES (@IdVenta, 1, 'CR', @Folio, NOW(), 1)", c);
        }

        [Fact]
        public void Creditos_ByInvoiceBranchPolicyStatus_TrackedWithPaymentsAndInstalments()
        {
            Web.SignIn();
            var c = Credito();
            // An instalment of 250 tied to the credit's invoice, read back under Parcialidades.
            Insertar("INSERT INTO PagoCredito (IdComprobante, Referencia, FechaVencimiento, Parcialidad) VALUES (@f, 'P1', NOW(), 250)", new { f = Factura(c) });
            Assert.Equal(c.Id, api.ObtenerCreditoPorFactura("CR", c.Folio).Id);
            Assert.Equal(c.Id, api.ObtenerCreditos(c.IdSucursal, c.IdPolitica, StatusCreditoReal.Facturado, 1, 10).Single().Id);
            // No credit is listed as received; this search uses policy 0 and zero for the last two
            // arguments.
            Assert.Empty(api.ObtenerCreditos(c.IdSucursal, 0, StatusCreditoReal.Recibido, 0, 0));
            var r = api.ObtenerInfoCreditoPorReferencia(c.Referencia);
            Assert.Equal(1000m, r.Pagos.Single().Importe);
            Assert.Equal(250m, r.Parcialidades.Single().Parcialidad);
            Assert.Equal(c.Id, api.ObtenerInfoCreditoPorVenta(c.IdVenta).Credito.Id);
            // An unknown reference returns null.
            Assert.Null(api.ObtenerInfoCreditoPorReferencia("x" + c.Referencia));
        }

        [Fact]
        public void CreditoPorProspecto_FoundInTheCessionsOrTheHistory()
        {
            Web.SignIn();
            var c = Credito();
            // Links the sale's id as a prospect in the cessions and the credit's id in the
            // history, so both lookups succeed.
            Db.Execute("INSERT INTO CesionCliente (IdVenta, IdProspecto) VALUES (@IdVenta, @IdVenta); INSERT INTO CreditoRealhistoriacredierp (Idprospecto) VALUES (@Id)", c);
            Assert.True(api.ObtenerCreditoporidprospecto(c.IdVenta));
            Assert.True(api.ObtenerCreditoporidprospecto(c.Id));
            // An id far from any created row, and 0, are not found.
            Assert.False(api.ObtenerCreditoporidprospecto(uint.MaxValue - c.Id));
            Assert.False(api.ObtenerCreditoporidprospecto(0));
        }

        [Fact]
        public void Documentos_ReceivedOneAndSeveral_RejectedWithRemarks_ReceivedAgain()
        {
            Web.SignIn();
            var a = Credito();
            var b = Credito();
            Assert.Equal(StatusCreditoReal.Recibido, api.MarcarCreditoRecibido(a.Id, "ok").Status);
            // A credit already received cannot be marked again.
            Assert.Null(api.MarcarCreditoRecibido(a.Id, "otra vez"));
            Assert.All(api.RechazarDocumentos(new[] { a.Id, b.Id }, "falta INE"), c => Assert.Equal("Rechazado falta INE", c.Status + " " + c.Observaciones));
            // With null ids the controller is expected to take ids and remarks from this request's
            // query string.
            Web.Request($"http://localhost/?ids={a.Id},{b.Id}&observaciones=x");
            Assert.All(api.MarcarCreditosRecibido(null, "completo"), c => Assert.Equal(StatusCreditoReal.Recibido, c.Status));
        }

        [Fact]
        public void Contrarecibos_PendingByPolicy_GeneratedOnceWithTheReceivedCredits()
        {
            Web.SignIn();
            var a = Credito(400);
            var b = Credito(600);
            var facturado = Credito();
            // Moves b and the third credit into a's policy, so the policy has three credits of
            // which only a and b will be received.
            Db.Execute("UPDATE CreditoRealVenta SET IdPolitica = @IdPolitica WHERE Id IN @ids", new { a.IdPolitica, ids = new[] { b.Id, facturado.Id } });
            api.MarcarCreditosRecibido(new[] { a.Id, b.Id }, "");
            var hoy = DateTime.Today;
            // Only received credits are pending: 400 + 600 = 1000.
            Assert.Equal(1000m, api.ObtenerContrarecibosPendientes(a.IdPolitica, hoy, hoy).Single().Importe);
            Func<uint[], CreditoRealContrarecibo> generar = ids => api.GenerarContrarecibo(new CreditoRealContrareciboModel {
                Contrarecibo = new CreditoRealContrarecibo { IdPolitica = a.IdPolitica }, Ids = ids });
            // The third credit was never received, so a receipt that includes it is refused.
            Assert.Null(generar(new[] { a.Id, b.Id, facturado.Id }));
            var c = generar(new[] { a.Id, b.Id });
            Assert.Equal(1000m, api.ObtenerContrarecibo(c.Id).Creditos.Sum(x => x.Importe));
            Assert.Equal(c.Id, api.ObtenerContrarecibos(a.IdPolitica, hoy, hoy, StatusContrarecibo.Generado).Single().Id);
            Assert.Empty(api.ObtenerContrarecibosPendientes(a.IdPolitica, hoy, hoy));
            // a already belongs to a receipt and cannot be grouped again.
            Assert.Null(generar(new[] { a.Id }));
            // Rejecting a credit inside a receipt leaves it received.
            Assert.Equal(StatusCreditoReal.Recibido, api.RechazarDocumentos(new[] { a.Id }, "x").Single().Status);
        }

        [Fact]
        public async Task Cesiones_FileRowsFoundAsCredits_AppliedOncePerOperation()
        {
            Web.SignIn();
            var c = Credito();
            // The first data row has fewer columns than the others and is expected to be dropped.
            // The second names the credit's invoice CR-folio, with a quoted "1,000.00" amount read
            // as 1000. The third names an invoice that matches no sale.
            var csv = "No, Cliente, Factura, Cedido, Plazo, IVA, Intereses, Descuento, Reserva, PagoTienda, Pagado, Referencia\n1, Corta, X-1, 1, 1, 1, 1, 1, 1, 1\n"
                + $"2, Ana {c.Id}, CR-{c.Folio}, \"1,000.00\", 12, 16, 100, 50, 80, 870, 870\n3, Luis, ZZ-0, 500, 12, 8, 50, 25, 40, 435, 435, R0\n";
            var filas = await new CreditoRealController { Request = Subir(csv, "a.csv") }.CargarCesiones();
            Assert.Equal(new[] { "Ana " + c.Id, "Luis" }, filas.Select(f => f.NombreCliente));
            Assert.Equal(1000m, filas[0].Cedido);
            // The row had no reference; the sale and operation come from matching its invoice to
            // the credit.
            Assert.Equal(c.IdVenta + " " + c.Referencia, filas[0].IdVenta + " " + filas[0].Operacion);
            // The unmatched row stays with sale id 0.
            Assert.Equal(0u, filas[1].IdVenta);
            var cesion = api.AplicarPagosPorOperacion(new Cesion { Detalles = filas });
            Assert.Equal(StatusCreditoReal.Cedido, api.ObtenerCredito(c.Id).Status);
            // Applying the cession marks the credit ceded and pays its scheduled payment.
            Assert.Equal(StatusPago.Pagado, BMCajas.ObtenerPagosPorVenta(c.IdVenta).Single().Status);
            var cliente = api.ObtenerClientesCredito(c.Referencia, "Ana " + c.Id).Single();
            Assert.Equal(1000m, cliente.Saldo);
            Assert.Equal(c.IdVenta, api.ObtenerPagosPorCredito(cliente.Id).Venta.Id);
            Assert.Equal(2, api.ObtenerCesion(cesion.Id).Detalles.Count);
            Assert.Contains(api.ObtenerCesiones(DateTime.Today, DateTime.Today), x => x.Id == cesion.Id);
            // A row whose operation was already applied makes the whole cession fail.
            Assert.Null(api.AplicarPagosPorOperacion(new Cesion { Detalles = new DetallesCesion(filas.Take(1)) }));
        }

        [Fact]
        public async Task CargarParcialidades_ReadsTheLendersInstalments()
        {
            Web.SignIn();
            var c = Credito();
            Factura(c);
            var csv = "id, folioParcial, Serie, FolioFactura, fechaCobro, vencimiento, RefCredito, monto, Parcialidad, TipoPago\n"
                + $"C1, 6, CR, {c.Folio}, 13/12/2026, 30/12/2026, {c.Referencia}, 500.00, 250.00, PARCIALIDAD\n";
            var info = await new CreditoRealController { Request = Subir(csv, "a.csv") }.CargarParcialidades();
            Assert.Equal(c.Referencia + " C1", info.Validos.Single().Referencia + " " + info.Validos[0].ReferenciaCredito);
            // The total comes from the Parcialidad column, 250, not the 500 amount.
            Assert.Equal(250m, info.Importe);
        }

        [Fact]
        public void SaldosAFavor_AppliedToACreditAndUnapplied_CancelledWithRemarks()
        {
            Web.SignIn();
            var c = Credito();
            // A cession customer with a balance of 300, the credit the balances are applied to.
            var credito = Insertar("INSERT INTO CesionCliente (IdVenta, Saldo) VALUES (@IdVenta, 300)", c);
            Func<decimal> saldo = () => Db.First<decimal>("SELECT Saldo FROM CesionCliente WHERE Id = @credito", new { credito });
            Func<decimal, CreditoRealSaldoAFavor> guardar = i => api.GuardarCreditoRealSaldoAFavor(new CreditoRealSaldoAFavor { Origen = CreditoRealOrigenSaldoAFavor.Pago,
                RazonSocial = "rs" + c.Id, Importe = i });
            var s = guardar(200);
            Assert.Equal(s.Id, api.ObtenerCreditoRealSaldosAFavor(new SaldoAFavorUltracreditoModel { RazonSocial = "rs" + c.Id, FechaInicial = DateTime.Today,
                FechaFinal = DateTime.Today, Status = StatusCreditoRealSaldoAFavor.Activo }).Single().Id);
            var aplicado = api.AplicarCreditoRealSaldoAFavor(s.Id, credito);
            Assert.Equal(StatusCreditoRealSaldoAFavor.Aplicado, aplicado.Status);
            // Applying 200 to the balance of 300 leaves 100.
            Assert.Equal(100m, saldo());
            // An applied balance cannot be cancelled.
            Assert.False(api.CancelarCreditoRealSaldoAFavor(s.Id, "x"));
            Assert.True(api.DesaplicarCreditoRealSaldoAFavor(aplicado.IdPago));
            // Unapplying restores 300 and cancels the payment the application made; it works only
            // once.
            Assert.Equal(300m, saldo());
            Assert.Equal(StatusPago.Cancelado, BMCajas.ObtenerPago(aplicado.IdPago).Status);
            Assert.False(api.DesaplicarCreditoRealSaldoAFavor(aplicado.IdPago));
            // 301 exceeds the balance of 300, so it is not applied.
            Assert.Null(api.AplicarCreditoRealSaldoAFavor(guardar(301).Id, credito));
            // Once unapplied, the first balance can be cancelled, and the remarks are kept.
            Assert.True(api.CancelarCreditoRealSaldoAFavor(s.Id, "duplicado"));
            Assert.Equal("duplicado", api.ObtenerCreditoRealSaldoAFavor(s.Id).Observaciones);
        }

        [Fact]
        public void Archivo_WarehouseShelfBoxEnvelope_HoldTheCreditsPaperwork()
        {
            Web.SignIn();
            // A unique warehouse name so the name search finds only this one.
            var nombre = "A" + Guid.NewGuid().ToString("N");
            var almacen = api.GuardarAlmacen(new CreditoRealAlmacen { Nombre = nombre });
            Assert.Equal(almacen.Id, api.ObtenerAlmacenes(nombre, Status.Activo, 1, 5).Single().Id);
            var anaquel = api.GuardarAnaquel(new CreditoRealAnaquel { IdAlmacen = almacen.Id, Nombre = "1" });
            Assert.Equal(anaquel.Id, api.ObtenerAnaqueles(almacen.Id, "", Status.Todos, 0, 0).Single().Id);
            var c = Credito();
            // Saving the envelope also creates the box "caja" on the shelf, read back next by
            // name.
            var sobre = api.GuardarSobre(new SobreArchivoModel { Caja = new CreditoRealCaja { IdAnaquel = anaquel.Id, Nombre = "caja" },
                Sobre = new CreditoRealSobre { Nombre = "s", Documentos = new CreditoRealVentas { c } } });
            var caja = api.ObtenerCajas(anaquel.Id, "caja", Status.Activo, 0, 0).Single();
            Assert.Equal(sobre.Id, api.ObtenerSobres(caja.Id, "", Status.Todos, 0, 0).Single().Id);
            Assert.Equal(c.Id, api.ObtenerSobre(sobre.Id).Documentos.Single().Id);
            // Each level is cancelled separately, from envelope up to warehouse; the cancelled
            // warehouse no longer appears among active ones.
            Assert.Equal(Status.Cancelado, api.CancelarSobre(sobre.Id).Status);
            Assert.Equal(Status.Cancelado, api.CancelarCajas(new[] { caja.Id }).Single().Status);
            Assert.Equal(Status.Cancelado, api.CancelarAnaquel(anaquel.Id).Status);
            Assert.Equal(Status.Cancelado, api.CancelarAlmacenes(new[] { almacen.Id }).Single().Status);
            Assert.Empty(api.ObtenerAlmacenes(nombre, Status.Activo, 0, 0));
        }

        [Fact]
        public void Screens_ShowTheUser_DocumentsSayWhichOnes()
        {
            var login = Web.NuevoEmpleado();
            Web.SignIn(login);
            var c = new Nyx.Controllers.CreditoRealController();
            // RastreoId("R1") passes the reference the view shows as Solicitud.
            foreach (var r in new[] { c.Facturados(), c.Recibidos(), c.Contrarecibos(), c.Cesiones(), c.Interfaz(), c.SaldosAFavor(), c.CargaParcialidades(), c.Archivo(),
                c.Rastreo(), c.RastreoId("R1") })
                Assert.Equal(login, Assert.IsType<UserProfile>(((ViewResult)r).Model).NickName);
            Assert.Equal(2, (int)((ViewResult)c.Recibidos()).ViewBag.Tipo);
            Assert.Equal("R1", (string)((ViewResult)c.RastreoId("R1")).ViewBag.Solicitud);
        }
    }
}
