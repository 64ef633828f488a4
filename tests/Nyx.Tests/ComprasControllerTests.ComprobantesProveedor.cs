/*
 * Tests the supplier side of purchasing. It covers supplier CFDIs inserted straight into the
 * database, credit-note requests, and how CFDI amounts are applied to and released from them. It
 * also covers printing a CFDI as a PDF, its state at the tax service, and the purchasing PDF
 * reports. Cfdi inserts a free CFDI, Solicitud saves a pending request, Asignar applies CFDIs to
 * one request, and Libre reads a credit CFDI's open balance. The request tests then walk a request
 * through saving, processing, unapplying and cancelling. Pdf runs an MVC action against a fake
 * context and keeps the written file in the static archivo.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using System.Web.Routing;
using Nyx.Controllers.API;
using Nyx.DataLibrary.Common;
using Nyx.DataLibrary.Data;
using Nyx.Entities;
using Nyx.Models;
using Xunit;
using static Nyx.Entities.TipoComprobanteProveedor;
using Mvc = Nyx.Controllers;

namespace Nyx.Tests
{
    /// <summary>Supplier CFDIs, credit-note requests, CFDI printing and state, the purchasing PDFs.</summary>
    public partial class ComprasControllerTests
    {
        /// <summary>A free CFDI of the supplier, dated 2026-03-05.</summary>
        static uint Cfdi(uint proveedor, TipoComprobanteProveedor tipo, decimal total, string emisor = null)
        {
            // The row is inserted directly, so the CFDI starts linked to nothing, and UUID() gives
            // every row a fresh UUID. Emisor stays null unless it is given, and the new row's id
            // is returned.
            return Web.Insertar("INSERT INTO ComprobanteProveedor (IdProveedor, Emisor, Fecha, UUID, Total, Tipo) VALUES (@proveedor, @emisor, '2026-03-05', UUID(), @total, @tipo)",
                new { proveedor, emisor, total, tipo });
        }

        /// <summary>A pending request for the purchase with a line of each (category, amount).</summary>
        SolicitudNotaCredito Solicitud(Compra c, params object[] lineas)
        {
            var detalle = new SolicitudesNCDetalle();
            // lineas alternate category and amount, so it must hold an even count. For example,
            // "Compras / Devoluciones", 100 becomes one detail line.
            for (var i = 0; i < lineas.Length; i += 2) detalle.Add(new SolicitudNCDetalle { Desglose = (string)lineas[i], Importe = Convert.ToDecimal(lineas[i + 1]) });
            // The request is tied to the purchase's supplier and names the purchase as its origin.
            return api.GuardarSolicitudNC(new SolicitudNotaCredito { IdProveedor = c.IdProveedor, IdOrigen = c.Id, Observaciones = "o", Detalle = detalle });
        }

        SolicitudesNotasCreditokeep Asignar(uint[] cfdis, uint idSolicitud, decimal otros, decimal ultimo)
        {
            // The last CFDI receives ultimo, and the others share otros. The amount to settle is
            // their sum, so Asignar([n1, n2], s, 100, 50) settles 150, with 50 taken from n2.
            return api.GuardarSolicitudNCDOS(new SolicitudNotaCreditoModelkeepp { IdCcomprobantess = cfdis, IdSolicitud = new[] { idSolicitud }, montodeotrosidscfdi = otros,
                montoaenviardecfdi = ultimo, montoasolventar = otros + ultimo, cfdiultimoIDIDIDint = cfdis.Last() });
        }

        /// <summary>
        /// Lists the credit (Egreso) CFDIs open for assignment and returns this one's balance. It
        /// returns null when the CFDI is not offered, as happens once it is fully used.
        /// </summary>
        decimal? Libre(uint id) { return api.ObtenerComprobantesParaAsignarNc(new LocalizarComprobanteProveedorModel { Tipo = Egreso }).SingleOrDefault(c => c.Id == id)?.Saldo; }

        [Fact]
        public void ComprobantesProveedor_SearchByKindAndDate_ToAssign_AssignedWithThePurchase()
        {
            Web.SignIn();
            uint prov = Proveedor(), otro = Proveedor();
            var rfc = Web.Unico();
            uint factura = Cfdi(prov, Ingreso, 1160, rfc), nota = Cfdi(prov, Egreso, 100, rfc);
            // A search by the unique issuer returns both CFDIs, in the order they were inserted.
            Assert.Equal(new[] { factura, nota }, api.ObtenerComprobantes(new ComprobanteProveedorModel { Comprobante = new ComprobanteProveedor { Emisor = rfc } }).Select(x => x.Id));
            var dia = new DateTime(2026, 3, 5);
            // The date range covers the day the helper stamps on each row, and the kind filter
            // keeps the credit CFDI while dropping the invoice.
            var porTipo = api.ComprobantesProveedorObtenerportipoyfecha(new LocalizarComprobanteProveedorModel2 { FechaInicial = dia, FechaFinal = dia, Tipo = Egreso });
            Assert.Contains(porTipo, x => x.Id == nota);
            Assert.DoesNotContain(porTipo, x => x.Id == factura);
            // The CFDIs to assign can be found by issuer RFC, or, in the DOS variant, by the
            // supplier id sent as a string.
            Assert.Equal(factura, api.ObtenerComprobantesParaAsignar(new LocalizarComprobanteProveedorModel { RFC = rfc, Tipo = Ingreso }).Single().Id);
            Assert.Equal(nota, api.ObtenerComprobantesParaAsignarDOS(new LocalizarComprobanteProveedorModelDOS { proveedorrecibir = prov.ToString(), Tipo = Egreso }).Single().Id);
            // Nothing has been applied yet, so the whole 100 is open.
            Assert.Equal(100m, Libre(nota));
            var c = Compra(prov, Politica(1, 30), Articulo(), 1, 1000);
            c.IdComprobante = factura;
            // Attaching the invoice to a purchase of the same supplier succeeds, and the invoice
            // leaves the list of invoices to assign.
            Assert.NotNull(api.GuardarCompra(c));
            Assert.Empty(api.ObtenerComprobantesParaAsignar(new LocalizarComprobanteProveedorModel { IdProveedor = prov, Tipo = Ingreso }));
            Assert.Equal(factura, api.ObtenerRastreoCompra(c.Id).Comprobantes.Single().Id);
            var ajena = Compra(otro, Politica(1, 30), Articulo(), 1, 1);
            ajena.IdComprobante = factura;
            // The invoice is already attached and belongs to another supplier, so saving this
            // purchase with it answers null.
            Assert.Null(api.GuardarCompra(ajena));
        }

        [Fact]
        public async Task ComprobantesProveedor_UploadKeepsTheDocument()
        {
            Web.SignIn();
            // The controller's request carries an uploaded file named f.xml. CargarComprobante
            // returns the saved path, and the file's content must match the upload.
            var api = new ComprasController { Request = Web.Subir("<cfdi/>", "f.xml") };
            Assert.Equal("<cfdi/>", File.ReadAllText(await api.CargarComprobante()));
        }

        [Fact]
        public void SolicitudesNC_SavedWithLines_ProcessedIntoCreditNotePayments_Unapplied_Cancelled()
        {
            Web.SignIn();
            var c = PorPagar();
            var s = Solicitud(c, "Compras / Devoluciones", 100);
            // This line names the request only by its id, while the next one passes the saved
            // instance.
            api.GuardarDetalleSolicitud(new SolicitudNCDetalleModel { Solicitud = new SolicitudNotaCredito { Id = s.Id }, Detalle = new SolicitudNCDetalle { Desglose = "Otros / Bonificaciones", Importe = 40 } });
            var x = api.GuardarDetalleSolicitud(new SolicitudNCDetalleModel { Solicitud = s, Detalle = new SolicitudNCDetalle { Importe = 7 } });
            // Cancelling the 7 line leaves 100 + 40 = 140 as the request amount.
            Assert.True(api.CancelarDetalleSolicitud(x.Id));
            Assert.Equal(140m, api.ObtenerSolicitudNC(s.Id).Importe);
            Assert.Equal(s.Id, api.ObtenerSolicitudesNC(new SolicitudNotaCreditoModelkeepp { Solicitud = new SolicitudNotaCreditoKeep { IdOrigen = c.Id } }).Single().Id);
            var id = new SolicitudNotanewpdf { id = s.Id };
            // Before processing, the preliminary report already lists the purchase, while the
            // report of applied notes is still empty.
            Assert.Equal((int)c.Id, api.AntesGenReportedosidcom(id).Single().IdCompras);
            Assert.Empty(api.GenReportedosidcom(id));
            Assert.Equal(StatusSolicitudNC.Procesada, api.ProcesarSolicitudNC(new SolicitudNotaCredito { Id = s.Id }).Status);
            // Once processed, the request can be neither processed again (null) nor cancelled
            // (false).
            Assert.Null(api.ProcesarSolicitudNC(new SolicitudNotaCredito { Id = s.Id }));
            Assert.False(api.CancelarSolicitud(s.Id));
            var filas = api.GenReportedos(id);
            // Processing turned each line into a credit-note payment, and the line's category
            // picks the column: the 100 is a return and the 40 a bonus.
            Assert.All(filas, f => Assert.Equal("Nota de Credito", f.MetodoPagoDes));
            Assert.Equal(new[] { 100m, 0 }, filas.Select(f => f.Devolucion));
            Assert.Equal(new[] { 0, 40m }, filas.Select(f => f.Bonificacion));
            Assert.Equal(1020m, filas[0].SaldoActualDes);
            Assert.Equal((int)c.Id, api.GenReportedosidcom(id).Single().IdCompras);
            // Unapplying takes the payments back and returns the request to pending. This empties
            // the report and lets the request be cancelled.
            Assert.Equal(StatusSolicitudNC.Pendiente, api.DesaplicarPagosChequess(new SolicitudNotaCreditoModelkeepp { Id = new[] { s.Id } }).Single().Status);
            Assert.Empty(api.GenReportedos(id));
            Assert.True(api.CancelarSolicitud(s.Id));
            // A request for a purchase built with Compra rather than PorPagar is not processed, so
            // the call answers null.
            Assert.Null(api.ProcesarSolicitudNC(new SolicitudNotaCredito { Id = Solicitud(Compra(c.IdProveedor, Politica(1, 30), Articulo(), 1, 1), "x", 1).Id }));
        }

        [Fact]
        public void SolicitudesNC_CfdisApplied_Queried_AndADetachedCfdiIsFreeToAssignAgain()
        {
            Web.SignIn();
            var c = PorPagar();
            var s = Solicitud(c, "Compras / Devoluciones", 150);
            uint n1 = Cfdi(c.IdProveedor, Egreso, 100), n2 = Cfdi(c.IdProveedor, Egreso, 80);
            // 100 + 60 = 160 is more than the 150 request, so the assignment is refused, while 100
            // + 50 fits exactly.
            Assert.Null(Asignar(new[] { n1, n2 }, s.Id, 100, 60));
            Assert.Single(Asignar(new[] { n1, n2 }, s.Id, 100, 50));
            var deSolicitud = api.consultadesolicitud(new SolicitudNotaCreditoModelkeeppP { idsollll = s.Id.ToString() });
            // Two CFDIs are applied to the request, together totalling 150.
            Assert.Equal(new[] { 2m, 150m }, new[] { deSolicitud.Registros, deSolicitud.Total });
            // Of n2's 80, 50 went to the request.
            Assert.Equal(50m, api.consultadeltotalrowsCFDI(new SolicitudNotaCreditoModelkeeppP { enviaridocmprobantew = n2.ToString() }).Total);
            Assert.Equal(100m, api.consultaCFDI(new SolicitudNotaCreditoModelkeeppP { idsollll = s.Id.ToString(), idProveedor = "0", enviaridocmprobante = n1.ToString() }).Single().Importe);
            Assert.Equal(2, api.consultasolocitudquetienevariasCFDI(new SolicitudNotaCreditoModelkeeppP { idsollll = s.Id.ToString(), idProveedor = c.IdProveedor.ToString() }).Count);
            var cancelar = api.ObtenerComprobanteCancelar(new ComprobanteBuscarModel { cfdiconvertir = n2.ToString() });
            // n2 keeps 80 − 50 = 30 open, and it names the request it serves.
            Assert.Equal(new[] { 30m, s.Id }, new[] { cancelar.Saldo, cancelar.Solicitudes.Single().IdSolicitud });
            // n1 is fully used, so it is not offered.
            Assert.Null(Libre(n1));
            // Detaching n1 from the still pending request frees its whole 100.
            api.BajaCfdiDeSolicitud(new SolicitudNotaCreditoModelkeepp { Id = new[] { s.Id }, llenarId = n1, saldoaenviardeCFDIIGUALACEROo = "0" });
            Assert.Equal(100m, Libre(n1));
            Assert.Single(Asignar(new[] { n1 }, s.Id, 0, 100));
            // This variant detaches the listed CFDIs except idcfdifijo. n1 is freed again, while
            // n2 keeps its 50 applied and so still shows 30 open.
            api.BajaCfdiDeSolicitudnormal(new SolicitudNotaCreditoModelkeepp { IdSolicitudd = new[] { s.Id }, IdComprobantee = new[] { n1, n2 }, idcfdifijo = n2 });
            Assert.Equal(new decimal?[] { 100, 30 }, new[] { Libre(n1), Libre(n2) });
            Assert.Single(Asignar(new[] { n1 }, s.Id, 0, 100));
            var s2 = Solicitud(c, "x", 30);
            // s2 takes n2's remaining 30, so n2 is used up between the two requests.
            Asignar(new[] { n2 }, s2.Id, 0, 30);
            api.ProcesarSolicitudNC(s2);
            api.ProcesarSolicitudNC(s);
            api.BajaCfdiDeSolicitud(new SolicitudNotaCreditoModelkeepp { Id = new[] { s.Id }, llenarId = n1, saldoaenviardeCFDIIGUALACEROo = "0" });
            Assert.Null(Libre(n1)); // processed: only unapplying takes it off
            // This variant releases n1 even from the processed request and puts the request back
            // to pending.
            api.BajaCfdiDeSolicitudDESUNIRFACTURAS(new SolicitudNotaCreditoModelkeepp { Id = new[] { s.Id }, llenarId = n1, saldoaenviardeCFDIIGUALACEROo = "0" });
            Assert.Equal(100m, Libre(n1));
            Assert.Equal(new[] { n2 }, api.ObtenerNotasCreditoPorCompra(c.Id).Select(n => n.Id)); // still used by s2
            Assert.Equal(StatusSolicitudNC.Pendiente, api.ObtenerSolicitudNC(s.Id).Status);
            api.BajaCfdiDeSolicitudnormalDESUNIRFACTURAS(new SolicitudNotaCreditoModelkeepp { IdSolicitudd = new[] { s.Id }, IdComprobantee = new[] { n2 } });
            // Releasing n2 from s frees the 50 s held, while s2 keeps its 30, so 80 − 30 = 50 is
            // open.
            Assert.Equal(50m, Libre(n2));
        }

        [Fact]
        public async Task Cfdi_PrintedAsPdf_AndItsStateAtTheTaxService()
        {
            Web.SignIn();
            var xml = Web.Unico() + ".xml";
            // GenerarPDF reads the XML name relative to the configured XML folder and writes into
            // the PDF folder. The XML folder is created here in case it does not exist.
            Directory.CreateDirectory(Telnotra.Helpers.ResourceHelper.GetAppSetting("APL.XMLPath").ToString());
            // A minimal CFDI with a total of 116 and an issuer RFC, which is enough to print.
            var cfdi = "<cfdi:Comprobante xmlns:cfdi='http://www.sat.gob.mx/cfd/3' Version='3.3' Total='116'><cfdi:Emisor Rfc='AAA010101AAA'/></cfdi:Comprobante>";
            File.WriteAllText(Telnotra.Helpers.ResourceHelper.GetAppSetting("APL.XMLPath") + xml, cfdi);
            api.GenerarPDF(new SolicitudNotaCreditoModelkeeppPDF { rutaXML = xml, rutaPDF = xml + ".pdf" });
            Assert.StartsWith("%PDF", File.ReadAllText(Telnotra.Helpers.ResourceHelper.GetAppSetting("APL.PDFPath") + xml + ".pdf"));
            // The path that CargarComprobante returns is passed as rutaXML below.
            var subido = await new ComprasController { Request = Web.Subir(cfdi, "p.xml") }.CargarComprobante();
            api.GenerarPDF(new SolicitudNotaCreditoModelkeeppPDF { rutaXML = subido, rutaPDF = xml + "s.pdf" }); // an uploaded supplier CFDI prints too
            Assert.StartsWith("%PDF", File.ReadAllText(Telnotra.Helpers.ResourceHelper.GetAppSetting("APL.PDFPath") + xml + "s.pdf"));
            var fuera = Path.GetTempFileName(); // a PDF outside its folder is not written
            // The call throws, and the empty file made by GetTempFileName keeps zero length, so
            // nothing was written to it.
            Assert.Throws<System.Web.Http.HttpResponseException>(() => api.GenerarPDF(new SolicitudNotaCreditoModelkeeppPDF { rutaXML = xml, rutaPDF = fuera }));
            Assert.Equal(0, new FileInfo(fuera).Length);
            string vigente = Guid.NewGuid().ToString(), cancelado = Guid.NewGuid().ToString();
            // The state lookup is answered from CfdiTimbre. One row is valid and one is flagged
            // cancelled, and both share the issuer and total sent in the query.
            Db.Execute("INSERT INTO CfdiTimbre (UUID, Rfc, Total, Fecha, Cancelado) VALUES (@vigente, 'AAA010101AAA', 116, NOW(), 0), (@cancelado, 'AAA010101AAA', 116, NOW(), 1)",
                new { vigente, cancelado });
            // estado asks by UUID, issuer and a total with two decimals, and keeps only the
            // returned codigo.
            Func<string, string> estado = uuid => api.CANCELARTIMBREconsulta(new SolicitudNotaCreditoModelkeeppPDFPeroCfdi { uuid = uuid, rfc = "AAA010101AAA", total = "116.00" }).codigo;
            Assert.Equal(new[] { "Vigente", "Cancelado" }, new[] { estado(vigente), estado(cancelado) });
            Assert.True(api.CANCELARTIMBREconsultaR());
        }

        /// <summary>Runs a PDF action; the download's header, once its file is seen to be a PDF.</summary>
        static string Pdf(Func<Mvc.ComprasController, ActionResult> accion)
        {
            // The fake context stands in for the response. The action writes the file there and
            // returns null, and the context records the sent file and its header.
            var mvc = new Mvc.ComprasController();
            var contexto = new Web.Sitio();
            mvc.ControllerContext = new ControllerContext(contexto, new RouteData(), mvc);
            Assert.Null(accion(mvc));
            // archivo is set inside the check, so callers can compare successive downloads.
            Assert.StartsWith("%PDF", File.ReadAllText(archivo = contexto.Descarga.Archivo));
            return contexto.Descarga.Encabezado;
        }

        /// <summary>The file that Pdf last sent.</summary>
        static string archivo;

        [Fact]
        public void ComprasPdf_RequestVsInvoices_AndSupplierStatement_WithItsTotals()
        {
            Web.SignIn();
            var c = PorPagar(2);
            // The first installment is paid by a 580 cheque, half of the 1160 purchase shown
            // below, using a payment method created here.
            api.AplicarPagoProveedor(new PagoCompraModel { IdPago = Pagos(c.Id)[0].Id, IdMetodoPago = Web.Insertar("INSERT INTO MetodoPago (Nombre) VALUES ('Cheque')"), Importe = 580, Cheque = new ChequeProveedor { Folio = "ch" } });
            var s = Solicitud(c, "Otros / Bonificaciones", 60);
            // A 5 line for another purchase joins the request, so c's own movements below carry
            // only the 60.
            api.GuardarDetalleSolicitud(new SolicitudNCDetalleModel { Solicitud = s, Detalle = new SolicitudNCDetalle { IdCompra = PorPagar().Id, Importe = 5 } });
            api.ProcesarSolicitudNC(s);
            // The PDF actions take their dates as yyyy-MM-dd strings.
            var hoy = DateTime.Today.ToString("yyyy-MM-dd");
            Assert.Equal("attachment; filename=PDFReporte_Pagos_A_Proveedor.pdf", Pdf(m => m.ProyectGenFacts(s.Id, hoy)));
            var primero = archivo;
            Pdf(m => m.ProyectGenFacts(s.Id, hoy));
            Assert.NotEqual(primero, archivo); // each request its own file
            // The per-invoice download is named after the purchase's invoice number.
            Assert.Equal("attachment; filename=PDF" + c.Factura + ".pdf", Pdf(m => m.ProyectGenFactsFacts(s.Id, hoy, c.Factura)));
            Assert.Equal("attachment; filename=PDFReporte_Pagos_A_Proveedor.pdf", Pdf(m => m.ProyectoGasparT(c.IdProveedor, hoy, hoy, hoy)));
            Pdf(m => m.ProyectoGasparTOld(c.IdProveedor, hoy, hoy, hoy));
            Assert.Equal(1160m, DAComprobanteProveedor.ReporteGasparUno(c.IdProveedor, hoy, hoy).Single().ImporteCompra);
            var movimientos = DAComprobanteProveedor.ReporteGasparDos(c.IdProveedor, c.Id, hoy, hoy);
            // The movements come in this order: the cheque, then the credit note.
            Assert.Equal(new[] { "Cheque|580", "Nota de Credito|60" }, movimientos.Select(m => m.MetodoPago + "|" + m.Pago.ToString("0")));
            // The balance after both movements is 1160 − 580 − 60 = 520.
            Assert.Equal(520m, movimientos[1].SaldoActualDes);
            var nota = movimientos[1];
            // The detail of that credit-note movement is reached through its id and its request
            // id, and its category shows the 60 as a bonus.
            Assert.Equal(60m, DAComprobanteProveedor.ReporteGasparTres(c.IdProveedor, c.Id, nota.Id, (uint)nota.IdSSol, hoy, hoy).Single().Bonificacion);
            // A range lying before the purchase's day finds no purchase.
            Assert.Empty(DAComprobanteProveedor.ReporteGasparUno(c.IdProveedor, "2026-01-01", "2026-01-02"));
        }

        [Fact]
        public void ComprobantesProveedorScreens_ShowTheSignedInUser()
        {
            var login = Web.NuevoEmpleado();
            Web.SignIn(login);
            var c = new Mvc.ComprasController();
            // Each screen's model must be the profile of the employee signed in above.
            foreach (var result in new[] { c.NotasCredito(), c.CancelarFacturas(), c.ReporteFacturas(), c.ReporteFacturasFechas() })
                Assert.Equal(login, Assert.IsType<UserProfile>(((ViewResult)result).Model).NickName);
        }
    }
}
