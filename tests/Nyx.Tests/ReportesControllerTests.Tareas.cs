/*
 * Each Generar call on the API controller queues a task and returns its id. Estado is polled until
 * the task reports Done or Failed, and Descargar then fetches the produced file by FileID. Bajar,
 * Pdf and Fallo wrap this polling so the tests can check PDF titles, spreadsheet cells, CSV lines
 * and failure messages. Most fixtures are inserted straight into the database after Entrar signs
 * in, because without a signed-in passport no task is created at all.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Nyx.Controllers.API;
using Nyx.DataLibrary;
using Nyx.DataLibrary.Common;
using Nyx.Entities;
using Nyx.Models;
using OfficeOpenXml;
using Xunit;
using static Nyx.Tests.Web;

namespace Nyx.Tests
{
    /// <summary>The report tasks of the Web API ReportesController: queued, followed with Estado and downloaded by the file's id.</summary>
    public partial class ReportesControllerTests
    {
        /// <summary>
        /// xUnit builds a new test-class instance for every test, so this controller is never
        /// shared between tests.
        /// </summary>
        readonly ReportesController tareas = new ReportesController();

        /// <summary>Follows the task until it is done and downloads its file: name and contents.</summary>
        Tuple<string, byte[]> Bajar(string tarea)
        {
            Assert.NotNull(tarea);
            Telnotra.Reports.TaskDetail t;
            // Polls every 50 ms. After 600 rounds, about 30 seconds, the assertion fails, and a
            // Failed state fails at once with the task's error as the message.
            for (var i = 0; (t = tareas.Estado(tarea)).State != "Done"; i++)
            {
                Assert.True(t.State != "Failed" && i < 600, t.Error);
                Thread.Sleep(50);
            }
            var r = tareas.Descargar(t.FileID);
            // Returns the Content-Disposition file name with the body bytes; Result blocks until
            // the read finishes.
            return Tuple.Create(r.Content.Headers.ContentDisposition.FileName, r.Content.ReadAsByteArrayAsync().Result);
        }

        /// <summary>Asserts that the task's file is a PDF of the report named.</summary>
        void Pdf(string tarea, string reporte)
        {
            // ASCII decoding is enough here because both markers searched for are ASCII text.
            var texto = Encoding.ASCII.GetString(Bajar(tarea).Item2);
            Assert.StartsWith("%PDF", texto);
            Assert.Contains("/Title(" + reporte + ")", texto);
        }

        /// <summary>
        /// Polls until the task fails and returns its error text; a task that reaches Done fails
        /// the test instead.
        /// </summary>
        string Fallo(string tarea)
        {
            Telnotra.Reports.TaskDetail t;
            while ((t = tareas.Estado(tarea)).State != "Failed") { Assert.NotEqual("Done", t.State); Thread.Sleep(50); }
            return t.Error;
        }

        /// <summary>
        /// The id of the employee in session, used as CreadoPor on the lender rows inserted
        /// directly.
        /// </summary>
        static uint Empleado() { return BMPersonal.ObtenerIdEmpleadoEnSesion(); }

        [Fact]
        public void Tareas_SaleDocuments_CreditAndLayawayContracts_LayawayFinish_InsurancePolicy()
        {
            Entrar();
            var t = new VentasControllerTests.Tienda();
            var art = t.Articulo(250);
            var venta = t.Procesada(VentasControllerTests.Linea(art, 2));
            var poliza = new CajasController().GuardarPolizaSeguro(new PolizaSeguro { IdVenta = venta.Id, Beneficiario = Unico(), Importe = 75 });
            var apartado = t.Venta(TipoVenta.Apartado, VentasControllerTests.Linea(art, 3));
            Db.Execute("UPDATE Venta SET IdCliente = @c WHERE Id = @Id", new { c = Insertar("INSERT INTO Cliente (Nombre) VALUES ('c')"), apartado.Id });
            Pdf(tareas.GenerarPolizaSeguro(poliza.Id), "RptPolizaCredito");
            Pdf(tareas.GenerarContratoCredito(venta.Id), "RptContratoCredito");
            Pdf(tareas.GenerarContratoApartado(apartado.Id), "RptContratoApartado");
            Pdf(tareas.GenerarFinalizacionApartado(apartado.Id), "FinalizarApartado");
        }

        /// <summary>
        /// A lender counter-receipt dated 2026-03-05 of sale venta (its lender request S&lt;venta&gt;, its invoice F-&lt;venta&gt;): payments of 100 and
        /// 50 applied to instalment R1, 70 not applied, 80 applied to a cancelled instalment, 30 applied to none.
        /// </summary>
        uint Contrarecibo(out uint venta)
        {
            // The sale is inserted directly with fixed column values. Its id also serves as the
            // invoice folio and as the suffix of the lender request.
            var v = venta = Insertar("INSERT INTO Venta (Tipo, IdSucursal, IdPolitica, FechaVenta) VALUES (1, 0, 0, NOW())");
            Db.Execute("INSERT INTO CesionCliente (IdVenta, Solicitud) VALUES (@v, CONCAT('S', @v))", new { v });
            var f = Insertar("INSERT INTO Comprobante (IdVenta, Tipo, Serie, Folio, Fecha) VALUES (@v, 1, 'F', @v, NOW())", new { v });
            // Importe 330 is the sum of the five payments below: 100 + 50 + 70 + 80 + 30.
            var c = Insertar("INSERT INTO Contrarecibo (Tipo, Fecha, Importe, CreadoPor) VALUES (2, '2026-03-05', 330, @e)", new { e = Empleado() });
            // R1 carries the credit reference RC, a due date and a 150 instalment, which are the
            // values the instalment CSV prints.
            var r1 = Insertar("INSERT INTO PagoCredito (IdComprobante, Referencia, ReferenciaCredito, FechaVencimiento, Parcialidad, TipoCredito) VALUES (@f, 'R1', 'RC', '2026-04-01', 150, 1)", new { f });
            var r2 = Insertar("INSERT INTO PagoCredito (IdComprobante, Referencia, FechaVencimiento, Status) VALUES (@f, 'R2', NOW(), 2)", new { f });
            // Each entry gives an instalment id, an amount and a payment status. The 30 payment
            // uses id 0, so it points at no instalment.
            foreach (var p in new[] { new { r = r1, i = 100, s = 1 }, new { r = r1, i = 50, s = 1 }, new { r = r1, i = 70, s = 3 }, new { r = r2, i = 80, s = 1 }, new { r = 0u, i = 30, s = 1 } })
                Db.Execute("INSERT INTO Pago (IdVenta, IdContrarecibo, IdPagoCredito, Importe, FechaPago, FechaProgramada, Status) VALUES (@v, @c, @r, @i, '2026-03-01', NOW(), @s)",
                    new { v, c, p.r, p.i, p.s });
            return c;
        }

        [Fact]
        public void Tareas_CollectionCounterReceipt_Pdf()
        {
            Entrar();
            uint venta;
            // A real counter-receipt gives a PDF titled ContrareciboPagos. uint.MaxValue matches
            // no row, so that task fails with the not-found resource text.
            Pdf(tareas.GenerarContrarecibo(Contrarecibo(out venta)), "ContrareciboPagos");
            Assert.Equal(Properties.Resources.ContrareciboNoLocalizado, Fallo(tareas.GenerarContrarecibo(uint.MaxValue)));
        }

        [Fact]
        public void Tareas_LenderFiles_ExcelOfEveryPayment_InstalmentCsvOfAppliedOnesByInstalment()
        {
            Entrar();
            uint venta;
            var c = Contrarecibo(out venta);
            // Payment ids in insertion order: pagos[0] is the 100 payment and pagos[4] is the one
            // with no instalment.
            var pagos = Db.Query<uint>("SELECT Id FROM Pago WHERE IdContrarecibo = @c ORDER BY Id", new { c });
            using (var libro = new ExcelPackage(new MemoryStream(Bajar(tareas.GenerarArchivoLogra(c)).Item2)))
            {
                // Row 3 holds the headers and data starts at row 4. Rows 4 to 8 therefore hold all
                // five payments whatever their status, and row 9 is empty.
                var h = libro.Workbook.Worksheets["Cobranza"];
                Assert.Equal("Referencia del crédito", h.Cells[3, 5].Text);
                // Column 5 holds the lender request, S followed by the sale id, and column 6 holds
                // the payment amount.
                Assert.Equal(new[] { pagos[0] + "", "S" + venta, "100" }, new[] { h.Cells[4, 1].Text, h.Cells[4, 5].Text, h.Cells[4, 6].Value + "" });
                Assert.Equal(pagos[4] + "", h.Cells[8, 1].Text);
                Assert.Null(h.Cells[9, 1].Value);
            }
            var csv = Bajar(tareas.GenerarArchivoLograParcialidades(c));
            // The CSV name joins the counter-receipt's date, formatted as yyyyMMdd, with its id.
            Assert.Equal("cr_20260305_" + c + ".csv", csv.Item1);
            // There is a single data line, for R1, whose folio is the first payment's id; both
            // monto and Parcialidad read 150.00. The unapplied 70, the 80 on the cancelled
            // instalment and the 30 with no instalment do not appear. Dates are written
            // dd/MM/yyyy.
            Assert.Equal(new[] { "id, folioParcial, Serie, FolioFactura, fechaCobro, vencimiento, RefCredito, monto, Parcialidad, TipoPago",
                "R1, " + pagos[0] + ", F, " + venta + ", 01/03/2026, 01/04/2026, RC, 150.00, 150.00, PARCIALIDAD" },
                Encoding.UTF8.GetString(csv.Item2).Trim('\uFEFF').Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void Tareas_WarehouseSlips_AppliedAndHistory()
        {
            var passport = Entrar();
            var entrada = Db.First<uint>("SELECT Id FROM ExistenciaFisica WHERE Origen = @compra AND IdOrigen = @Id", new { compra = TipoOrigenFisico.Compra, Compra("a").Id });
            // The ids argument is null, so the entry id comes from this request's query string;
            // the passport keeps the user signed in.
            Web.Request("http://localhost/?ids=" + entrada + "&aplicados=true", passport);
            Pdf(tareas.GenerarEntradasAlmacen(null, true), "RptMovtoAlmacen");
            Pdf(tareas.GenerarEntradasAlmacen(null, false), "RptMovtoAlmacen");
        }

        [Fact]
        public void Tareas_LenderDocuments_CounterReceiptRejectionReceptionArchive_UnknownFails()
        {
            Entrar();
            var e = Empleado();
            // Inserts a lender counter-receipt, an envelope and a credit sale tied to both, giving
            // the ids the CR documents take.
            var c = Insertar("INSERT INTO CreditoRealContrarecibo (Fecha, Importe, CreadoPor) VALUES (NOW(), 500, @e)", new { e });
            var s = Insertar("INSERT INTO CreditoRealSobre (IdCaja, Nombre, CreadoPor) VALUES (0, 'caja', @e)", new { e });
            var credito = Insertar("INSERT INTO CreditoRealVenta (IdVenta, Referencia, Importe, IdContrarecibo, IdSobre) VALUES (1, 'R', 500, @c, @s)", new { c, s });
            // One batch inserts a cession and its detail. The final SELECT reads the cession id
            // back through the detail row, because LAST_INSERT_ID then refers to that row.
            var cesion = Insertar("INSERT INTO Cesion (Fecha, CreadoPor) VALUES (NOW(), @e); INSERT INTO DetalleCesion (IdCesion, IdVenta) VALUES (LAST_INSERT_ID(), 1); "
                + "SELECT IdCesion FROM DetalleCesion WHERE Id = LAST_INSERT_ID()", new { e });
            Pdf(tareas.GenerarCRContrarecibo(c), "CRContrarecibo");
            Pdf(tareas.GenerarCRRechazo(new CreditoRealRechazoModel { Ids = new[] { credito }, Fecha = DateTime.Today, Observaciones = "falta INE" }), "CRRechazo");
            Pdf(tareas.GenerarCRRecepcion(cesion), "CRRecepcion");
            Pdf(tareas.GenerarCRArchivo(s), "CRArchivo");
            // An id that matches no row makes the archive task fail with the not-found cession
            // text.
            Assert.Equal(Properties.Resources.CRCesionNoLocalizada, Fallo(tareas.GenerarCRArchivo(uint.MaxValue)));
        }

        [Fact]
        public void EnviarOrdenCompra_OldAndNew_MailedWithItsPdf()
        {
            Entrar();
            var c = Compra("a");
            var orden = new ComprasController().GuardarOrdenCompra(new OrdenCompra { IdSucursal = c.IdSucursal, IdProveedor = c.IdProveedor, IdPolitica = c.IdPolitica });
            // A unique recipient lets this run's mails be picked out of the shared mail folder.
            var para = Unico() + "@proveedor.example";
            Assert.True(tareas.EnviarOrdenCompraOld(new EnvioOrdenCompraModel { IdOrdenCompra = orden.Id, Contacto = "Ana", Emails = para }));
            // The new sender gets a different address with a trailing semicolon, so its mail can
            // be told apart from the old sender's.
            Assert.True(tareas.EnviarOrdenCompra(new EnvioOrdenCompraModel { IdOrdenCompra = orden.Id, Emails = "x" + para + ";" }));
            // The substring match on para catches both mails, because the x-prefixed address
            // contains it.
            var correos = Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data/Mail")).Select(File.ReadAllText).Where(m => m.Contains(para)).ToList();
            Assert.Equal(2, correos.Count);
            Assert.Contains("DRATELIX_OrdenCompra_" + orden.Id + ".pdf", correos.Single(m => !m.Contains("x" + para)));
            Assert.All(correos, m => Assert.Contains("application/pdf", m));
            // An order id that matches no row makes EnviarOrdenCompra throw rather than return
            // false.
            Assert.ThrowsAny<Exception>(() => tareas.EnviarOrdenCompra(new EnvioOrdenCompraModel { IdOrdenCompra = uint.MaxValue, Emails = para }));
        }

        [Fact]
        public void ExportacionArticulos_PricedArticlesWithStockDimensionsAndCharacteristics()
        {
            Entrar();
            // INSERT IGNORE keeps branch 1 and characteristic 1 if they already exist. The prices
            // below use branch 1's region.
            Db.Execute("INSERT IGNORE INTO Sucursal (Id, Nombre) VALUES (1, 'web'); INSERT IGNORE INTO Caracteristica (Id, Nombre) VALUES (1, 'Peso')");
            var region = Db.First<uint>("SELECT IdRegion FROM Sucursal WHERE Id = 1");
            var art = Insertar("INSERT INTO Articulo (Modelo, Descripcion, Descontinuado, Caracteristica) VALUES ('m', 'd', 1, 'k')");
            var sinPrecio = Insertar("INSERT INTO Articulo (Descripcion) VALUES ('d')");
            var color = Insertar("INSERT INTO Caracteristica (Nombre) VALUES ('Color')");
            // Gives prices 900 and 850 under two price ids, 2.5 for characteristic 1 and rojo for
            // the new Color characteristic. The other article has only a price of 0, and the
            // export leaves it out.
            Db.Execute("INSERT INTO ArticuloPrecio (IdArticulo, IdRegion, IdPrecio, Importe) VALUES (@art, @region, 1, 900), (@art, @region, 2, 850), (@sinPrecio, @region, 1, 0); "
                + "INSERT INTO ArticuloCaracteristica VALUES (@art, 1, '2.5'), (@art, @color, 'rojo'); INSERT INTO ArticuloWeb (Id, Descripcion) VALUES (@art, 'web')", new { art, region, sinPrecio, color });
            var sucursales = new[] { Insertar("INSERT INTO Sucursal (Nombre) VALUES ('s')"), Insertar("INSERT INTO Sucursal (Nombre) VALUES ('s')") };
            for (var i = 0; i < 2; i++)
                BMAlmacenes.GuardarExistenciaDisponible(new ExistenciaDisponible { IdArticulo = art, IdSucursal = sucursales[i], Movimiento = TipoMovimiento.Entrada, Cantidad = 3u + (uint)i });
            var tarea = tareas.GenerarExportacionArticulos(new ExportacionArticulosModel { Sucursales = sucursales });
            using (var libro = new ExcelPackage(new MemoryStream(Bajar(tarea).Item2)))
            {
                var h = libro.Workbook.Worksheets["Articulos"];
                var fila = Enumerable.Range(2, h.Dimension.End.Row).Single(f => h.Cells[f, 1].Text == art + "");
                // Cells by column: model, web description, the prices (850 appears twice) and
                // stock 7, then characteristic 1's value 2.5. The remaining cells are compared
                // exactly as exported.
                Assert.Equal(new[] { "m", "web", "900", "850", "850", "7", "2.5", "0", "S", "N", "k" },
                    new[] { 4, 5, 7, 8, 9, 10, 11, 12, 15, 16, 18 }.Select(i => h.Cells[fila, i].Text));
                Assert.DoesNotContain(Enumerable.Range(2, h.Dimension.End.Row), f => h.Cells[f, 1].Text == sinPrecio + "");
                var k = libro.Workbook.Worksheets["Caracteristicas"];
                // Characteristic 1 already shows in the main sheet, so for this article the
                // Caracteristicas sheet lists only Color, read here as id|value.
                Assert.Equal(new[] { color + "|rojo" }, Enumerable.Range(2, k.Dimension.End.Row).Where(f => k.Cells[f, 2].Text == art + "").Select(f => k.Cells[f, 1].Text + "|" + k.Cells[f, 4].Text));
                Assert.Equal(new[] { "Marcas", "Lineas", "Extensiones", "Articulos", "Caracteristicas" }, libro.Workbook.Worksheets.Select(w => w.Name));
            }
        }

        [Fact]
        public void Generar_WithoutPassport_NoTask()
        {
            // No passport is passed here. Every Generar method and Estado then return null rather
            // than creating or reporting a task.
            Web.Request();
            Assert.Null(tareas.GenerarContrarecibo(1));
            Assert.Null(tareas.GenerarCRRechazo(new CreditoRealRechazoModel { Ids = new uint[] { 1 } }));
            Assert.Null(tareas.GenerarExportacionArticulos(new ExportacionArticulosModel()));
            Assert.Null(tareas.Estado("x"));
        }
    }
}
