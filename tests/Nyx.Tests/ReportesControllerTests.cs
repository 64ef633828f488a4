/*
 * Tests the MVC ReportesController screens, which render reports or send files during the request
 * itself. Mvc builds the controller on a Sitio context and keeps that context's Descarga, so later
 * checks can read the file that was written. Visor renders the Report model of a Visor view to
 * HTML text for text assertions. Entrar, Compra and Orden prepare signed-in users, processed
 * purchases and transport orders, and the task tests also use Entrar and Compra.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Mvc;
using System.Web.Routing;
using Nyx.Controllers.API;
using Nyx.DataLibrary;
using Nyx.DataLibrary.Common;
using Nyx.Entities;
using Nyx.Models;
using Telerik.Reporting;
using Telerik.Reporting.Processing;
using Xunit;
using static Nyx.Tests.Web;
using Mvc = Nyx.Controllers;
using Tienda = Nyx.Tests.VentasControllerTests.Tienda;

namespace Nyx.Tests
{
    /// <summary>The report screens (MVC ReportesController): the viewer's reports, transfer CFDIs, request PDFs, journals.</summary>
    public partial class ReportesControllerTests
    {
        /// <summary>
        /// Reset by each Mvc call, so it always refers to the controller built last.
        /// </summary>
        Descarga descarga;

        /// <summary>The controller on the current request; its downloads go to descarga.</summary>
        Mvc.ReportesController Mvc()
        {
            var c = new Mvc.ReportesController();
            var contexto = new Sitio();
            descarga = contexto.Descarga;
            // The Sitio context becomes the controller's HTTP context, so files the controller
            // sends end up in descarga.
            c.ControllerContext = new ControllerContext(contexto, new RouteData(), c);
            return c;
        }

        /// <summary>Signs in a new employee with a position (the reports print it); the passport.</summary>
        static string Entrar()
        {
            var login = Web.NuevoEmpleado();
            // Returns what SignIn returns; tests pass it to Web.Request when they need a new
            // request for the same user.
            Db.Execute("UPDATE Empleado SET IdPuesto = @p WHERE Login = @login", new { p = RecursosHumanosControllerTests.NuevoPuesto().Id, login });
            return Web.SignIn(login);
        }

        /// <summary>The viewer's report as the viewer shows it (text).</summary>
        static string Visor(ActionResult r)
        {
            var v = Assert.IsType<ViewResult>(r);
            Assert.Equal("Visor", v.ViewName);
            var fuente = new InstanceReportSource { ReportDocument = (Report)v.Model };
            // Renders through the Telerik ReportProcessor as HTML and decodes entities so tests
            // can search plain text. Label and value cells come out as </th><td> pairs, which
            // tests replace with ": ".
            return WebUtility.HtmlDecode(Encoding.UTF8.GetString(new ReportProcessor().RenderReport("HTML", fuente, null).DocumentBytes));
        }

        /// <summary>The downloaded file, once seen to be a PDF.</summary>
        string Pdf()
        {
            // Reads the whole file as text only to check for the %PDF header.
            Assert.StartsWith("%PDF", File.ReadAllText(descarga.Archivo));
            return Path.GetFileName(descarga.Archivo);
        }

        /// <summary>A supplier's processed purchase of 2 of an article under a policy of 3 monthly payments.</summary>
        static Compra Compra(string articulo)
        {
            var compras = new ComprasController();
            // GuardarCompra, GuardarDetalleCompra and ProcesarCompra must run in this order: the
            // detail needs the saved purchase, and processing returns the purchase whose stock
            // entry the warehouse tests look up.
            var c = compras.GuardarCompra(new Compra { IdSucursal = Insertar("INSERT INTO Sucursal (IdRegion, Nombre) VALUES (0, 's')"),
                IdPolitica = ComprasControllerTests.Politica(3, 30), IdProveedor = ComprasControllerTests.Proveedor(), Factura = Unico(), FechaFactura = DateTime.Today });
            compras.GuardarDetalleCompra(new CompraModel { Compra = c, Detalle = new DetalleCompra { Cantidad = 2, Costo = 100,
                IdArticulo = Insertar("INSERT INTO Articulo (Descripcion, Costo) VALUES (@articulo, 100)", new { articulo }) } });
            return compras.ProcesarCompra(c);
        }

        [Fact]
        public void Visor_PurchaseOrder_UnknownOrderNotFound_WarehouseMovementsAppliedOnly()
        {
            var passport = Entrar();
            var compras = new ComprasController();
            var c = Compra("articulo " + Unico());
            var orden = compras.GuardarOrdenCompra(new OrdenCompra { IdSucursal = c.IdSucursal, IdProveedor = c.IdProveedor, IdPolitica = c.IdPolitica, Descripcion = Unico() });
            // The order line reuses the article from the purchase detail, so that article's
            // description must appear in the order report.
            compras.GuardarDetalleOrden(new OrdenCompraModel { Orden = orden, Detalle = new DetalleOrdenCompra { IdArticulo = Db.First<uint>("SELECT IdArticulo FROM DetalleCompra "
                + "WHERE IdCompra = @Id", c), Cantidad = 4, Costo = 90 } });
            var texto = Visor(Mvc().OrdenCompra(orden.Id));
            Assert.Contains(orden.Descripcion, texto);
            Assert.Contains(Db.First<string>("SELECT a.Descripcion FROM Articulo a JOIN DetalleCompra d ON d.IdArticulo = a.Id WHERE d.IdCompra = @Id", c), texto);
            // An id that matches no order gives the Reportes/NoFound view with the not-found text
            // in ViewBag.Description, not the Visor view.
            var noHay = Assert.IsType<ViewResult>(Mvc().OrdenCompra(uint.MaxValue));
            Assert.Equal("Reportes/NoFound", noHay.ViewName);
            Assert.Equal(Properties.Resources.OrdenCompraNoLocalizada, noHay.ViewBag.Description);

            var entrada = Db.First<ExistenciaFisica>("SELECT * FROM ExistenciaFisica WHERE Origen = @compra AND IdOrigen = @Id", new { compra = TipoOrigenFisico.Compra, c.Id });
            // A Salida that is saved but never applied; it must not show in the applied listing.
            var pendiente = new ExistenciaFisica { IdSucursal = c.IdSucursal, IdArticulo = entrada.IdArticulo, Movimiento = TipoMovimiento.Salida, Cantidad = 1, Descripcion = Unico() };
            BMAlmacenes.GuardarExistenciaFisica(pendiente);
            // Both ids go in the query string with aplicados=false, and EntradasAlmacen receives
            // null ids so it reads them from there.
            Web.Request("http://localhost/?aplicados=false&ids=" + entrada.Id + "," + pendiente.Id, passport);
            texto = Visor(Mvc().EntradasAlmacen(null, false));
            Assert.Contains(c.Factura, texto);
            // Even though both ids were given, only the applied purchase entry is printed and the
            // pending movement's description is absent.
            Assert.Contains("Entradas: True", texto.Replace("</th><td>", ": "));
            Assert.DoesNotContain(pendiente.Descripcion, texto);
        }

        [Fact]
        public void Visor_ServiceOrder_ExchangeLetterWithTheSoldCost()
        {
            Entrar();
            var t = new Tienda();
            var art = t.Articulo();
            // The cost is set before the sale; the exchange letter prints it as 321.50.
            Db.Execute("UPDATE Articulo SET Costo = 321.5 WHERE Id = @art", new { art });
            var venta = t.Procesada(VentasControllerTests.Linea(art, 1));
            var st = new ServicioTecnicoController();
            var caso = Unico();
            var orden = st.ProcesarOrdenServicio(new OrdenServicio { Origen = OrigenServicio.Tienda, IdSucursal = t.IdSucursal, IdAlmacen = t.IdSucursal, IdVenta = venta.Id,
                IdArticulo = art, IdTaller = Insertar("INSERT INTO Taller (Nombre) VALUES ('t')"), Sintoma = Unico() });
            st.GuardarSeguimiento(new SeguimientoServicio { IdOrden = orden.Id, Caso = caso, Fecha = DateTime.Now });
            var proveedor = Insertar("INSERT INTO Proveedor (Nombre) VALUES (@n)", new { n = Unico() });
            // Finishing with Devolucion names the supplier whose name the exchange letter must
            // show.
            st.FinalizarOrdenServicio(new FinalizarServicioModel { Servicio = orden, Devolucion = true, Autorizacion = "A1", IdProveedor = proveedor, IdSucursalEntrega = t.IdSucursal });
            var texto = Visor(Mvc().OrdenServicio(orden.Id));
            Assert.Contains(orden.Sintoma, texto);
            Assert.Contains(caso, texto);
            texto = Visor(Mvc().CartaCambio(orden.Id));
            Assert.Contains("321.50", texto);
            Assert.Contains(Db.First<string>("SELECT Nombre FROM Proveedor WHERE Id = @proveedor", new { proveedor }), texto);
        }

        readonly DistribucionController dist = new DistribucionController();
        string cliente;

        /// <summary>A transport order carrying a delivery of a customer's sale and, with traslado, a transfer to another branch.</summary>
        OrdenTransporte Orden(bool traslado)
        {
            var t = new Tienda();
            // Five units are then entered and applied physically, so both the sale and the
            // transfer have stock.
            var art = t.Articulo(100, 5);
            var fisica = new ExistenciaFisica { IdSucursal = t.IdSucursal, IdArticulo = art, Movimiento = TipoMovimiento.Entrada, Cantidad = 5 };
            BMAlmacenes.GuardarExistenciaFisica(fisica);
            BMAlmacenes.AplicarExistenciaFisica(fisica.Id);
            // A unique description lets the delivery line be found in the reports.
            Db.Execute("UPDATE Articulo SET Costo = 40, Descripcion = @d WHERE Id = @art", new { art, d = Unico() });
            var venta = t.Procesada(VentasControllerTests.Linea(art, 1));
            // The customer's name is kept in cliente for the delivery report check.
            cliente = Unico();
            Db.Execute("UPDATE Venta SET IdCliente = @c WHERE Id = @Id", new { c = Insertar("INSERT INTO Cliente (Nombre) VALUES (@cliente)", new { cliente }), venta.Id });
            var entregas = new Entregas { new Entrega { Origen = TipoOrigenEntrega.Venta, IdOrigen = venta.Id, IdArticulo = art, Cantidad = 1 } };
            if (traslado)
                entregas.AddRange(dist.ProcesarPeticion(dist.AgregarDetallePeticion(new PeticionDetalleModel { IdSucursal = t.IdSucursal, Peticion = new Peticion {
                    IdSucursal = Insertar("INSERT INTO Sucursal (IdRegion, Nombre) VALUES (0, 'd')") }, Detalle = new DetallePeticion { IdArticulo = art, Cantidad = 2 } }).Peticion).Entregas);
            return dist.AsignarEntregasOrdenTransporte(new OrdenTransporteEntregasModel { Orden = new OrdenTransporte { IdSucursal = t.IdSucursal }, Entregas = entregas });
        }

        [Fact]
        public void Visor_TransportOrderAndGoodsDelivery_WithTheSaleCustomer()
        {
            Entrar();
            var orden = Orden(true);
            var descripcion = orden.Entregas[0].Descripcion;
            var texto = Visor(Mvc().OrdenTransporte(orden.Id));
            Assert.Contains("TrasladoSinCosto", texto);
            Assert.Contains(descripcion, texto);
            texto = Visor(Mvc().EntregaMercancia(orden.Id)).Replace("</th><td>", ": ");
            Assert.Contains(cliente, texto);
            // EntregaMercancia prints the sale's customer and shows the order id under IdOrden.
            Assert.Contains("IdOrden: " + orden.Id, texto);
        }

        [Fact]
        public void Visor_InsurancePolicy_CreditAndLayawayContracts()
        {
            Entrar();
            var t = new Tienda();
            var art = t.Articulo(250);
            var venta = t.Procesada(VentasControllerTests.Linea(art, 2));
            var poliza = new CajasController().GuardarPolizaSeguro(new PolizaSeguro { IdVenta = venta.Id, Beneficiario = Unico(), Importe = 75 });
            Assert.Contains(poliza.Beneficiario, Visor(Mvc().PolizaSeguro(poliza.Id)));
            // Two units at 250 give the 500.00 Importe in the credit contract.
            Assert.Contains("Venta.Importe: 500.00", Visor(Mvc().ContratoCredito(venta.Id)).Replace("</th><td>", ": "));
            var apartado = t.Venta(TipoVenta.Apartado, VentasControllerTests.Linea(art, 3));
            var texto = Visor(Mvc().ContratoApartado(apartado.Id));
            Assert.Contains("Cliente: c", texto.Replace("</th><td>", ": "));
            // Three units at 250 give 750.00 for the layaway.
            Assert.Contains("750.00", texto);
        }

        [Fact]
        public void FacturasTraslado_StampedOnceThenTheSamePdf_WithCostACopy_NoTransferGivesItsPage()
        {
            Entrar();
            var sinTraslado = Orden(false).Id;
            // An order with no transfer gets a view with an empty name, the action's default view,
            // from both actions instead of Visor.
            Assert.Equal("", Assert.IsType<ViewResult>(Mvc().FacturasTraslado(sinTraslado)).ViewName);
            Assert.Equal("", Assert.IsType<ViewResult>(Mvc().FacturasConcosto(sinTraslado)).ViewName);
            var id = Orden(true).Id;
            // Before any stamping, FacturasConcosto shows the report without writing a file, so
            // descarga.Archivo stays null.
            Assert.Contains("TrasladoSinCosto", Visor(Mvc().FacturasConcosto(id)));
            Assert.Null(descarga.Archivo);
            // Stamps are counted before the first FacturasTraslado so that exactly one new stamp
            // can be checked at the end.
            var timbres = Db.First<int>("SELECT COUNT(*) FROM CfdiTimbre");
            Visor(Mvc().FacturasTraslado(id));
            var pdf = Pdf();
            // The transfer receipt records the PDF name just downloaded, series TR, Timbrado
            // status and a stamp whose UUID occurs only once.
            var emision = DataLibrary.Data.DAComprobantes.ObtenerParaEmitirTraslado(id);
            Assert.Equal(new[] { pdf, "TR" }, new[] { emision.NombrePDF, emision.Serie });
            Assert.Equal(StatusComprobante.Timbrado, emision.Status);
            Assert.Equal(1, Db.First<int>("SELECT COUNT(*) FROM CfdiTimbre WHERE UUID = @UUID", emision.Timbre));
            // A second call finds the receipt already stamped and sends the same file instead of
            // stamping again.
            Visor(Mvc().FacturasTraslado(id));
            Assert.Equal(pdf, Pdf());
            Visor(Mvc().FacturasConcosto(id));
            // FacturasConcosto now sends a copy named Rep followed by the stamped PDF's name.
            Assert.Equal("Rep" + pdf, Pdf());
            // Over all these calls the stamp count grew by one, and the UUID is unchanged.
            Assert.Equal(timbres + 1, Db.First<int>("SELECT COUNT(*) FROM CfdiTimbre"));
            Assert.Equal(emision.Timbre.UUID, DataLibrary.Data.DAComprobantes.ObtenerParaEmitirTraslado(id).Timbre.UUID);
        }

        [Fact]
        public void SolicitudNC_Pdfs_PlainByPurchaseAndMailed_InvalidFileNameIs400()
        {
            Entrar();
            var c = Compra("a");
            var compras = new ComprasController();
            var s = compras.GuardarSolicitudNC(new SolicitudNotaCredito { IdProveedor = c.IdProveedor, IdOrigen = c.Id, Observaciones = "o",
                Detalle = new SolicitudesNCDetalle { new SolicitudNCDetalle { Desglose = "Compras / Devoluciones", Importe = 30 } } });
            compras.ProcesarSolicitudNC(s);
            var hora = Unico();
            // These actions return null and write the file through descarga. The name joins PDF,
            // the hora argument and the purchase's invoice.
            Assert.Null(Mvc().ProyectSoloControllerPdf(s.Id, hora));
            Assert.Equal("PDF" + hora + c.Factura + ".pdf", Pdf());
            Assert.Null(Mvc().ProyectSoloControllerPdfidcompras(s.Id, hora));
            // The idcompras variant names the file after the credit-note request id instead.
            Assert.Equal("PDF" + hora + s.Id + ".pdf", Pdf());
            // The email variants also take a contact and semicolon-separated addresses. Each call
            // gets a distinct hora so the file names differ.
            Assert.Null(Mvc().ProyectSoloControllerPdfemail(s.Id, "c", "a@b.example;c@d.example", hora + "e"));
            Assert.Equal("attachment; filename=PDF" + hora + "e" + c.Factura + ".pdf", descarga.Encabezado);
            Assert.Null(Mvc().ProyectSoloControllerPdfidcomprasemail(s.Id, "c", "a@b.example", hora + "f"));
            Pdf();
            // A hora containing ../ is answered with status 400.
            Assert.Equal(400, Assert.IsType<HttpStatusCodeResult>(Mvc().ProyectSoloControllerPdf(s.Id, "../x")).StatusCode);
        }

        [Fact]
        public void Polizas_CashCutAndSupplierJournals_DownloadAsPdfs()
        {
            Entrar();
            var cajas = new CajasController();
            var suc = (int)Insertar("INSERT INTO Sucursal (IdRegion, Nombre) VALUES (0, 's')");
            // A journal entry for the new branch today. Poliza_Impresion then renders the Corte
            // view and sends Poliza<branch>-<yyyyMMdd>.pdf.
            cajas.Altapartida(suc, DateTime.Today, "1101", "deposito", 10, "C");
            var r = Assert.IsType<ViewResult>(Mvc().Poliza_Impresion(new Cabpoliza { idsucursal = suc, fechainicial = DateTime.Today, Nombre = "s" }));
            Assert.Equal("~/Views/cajas/Corte.cshtml", r.ViewName);
            Assert.Equal("Poliza" + suc + "-" + DateTime.Today.ToString("yyyyMMdd") + ".pdf", Pdf());
            var cuenta = Unico();
            // The supplier entry uses a unique account, and its journal PDF name contains
            // account-reference.
            cajas.Altapartidaprov(DateTime.Today, "2101", "R1", "pago", 20, "C", cuenta, "R1");
            Mvc().Poliza_Impresionprov(new Cabpolizaprov { fecha = DateTime.Today, cuenta = cuenta, refere = "R1" });
            Assert.Contains(cuenta + "-R1", Pdf());
        }

        [Fact]
        public void Preparar_WithAndWithoutReport_AndEditor_ForTheSignedInUser()
        {
            var login = Web.NuevoEmpleado();
            Web.SignIn(login);
            var r = Assert.IsType<ViewResult>(Mvc().Preparar("ContratoCredito"));
            // Preparar with a known report name puts that Reporte in ViewBag, with a URL template
            // taking the sale id; with null, ViewBag.Reporte stays null.
            Assert.Equal("Reportes/GenerarContratoCredito?idVenta={0}", ((Zeion.Reports.Reporte)r.ViewBag.Reporte).Url);
            Assert.Null(((ViewResult)Mvc().Preparar(null)).ViewBag.Reporte);
            // Descargar shows the signed-in user's profile as its model.
            Assert.Equal(login, Assert.IsType<UserProfile>(((ViewResult)Mvc().Descargar("x")).Model).NickName);
        }
    }
}
