/*
 * Tests the download controller for issued vouchers and credit statements. The controller gets a
 * hand-built context whose response is a Web.Descarga, so the files, zips and redirects it
 * produces can be read back from salida. Each test issues a fresh voucher and downloads it by RFC
 * and series plus folio.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Nyx.Controllers;
using Nyx.Controllers.API;
using Nyx.DataLibrary.Common;
using Nyx.Entities;
using Nyx.Models;
using Xunit;

namespace Nyx.Tests
{
    public class VaultControllerTests
    {
        /// <summary>Not a Web.Sitio: the test class is made before there is a current request.</summary>
        class Contexto : HttpContextBase
        {
            /// <summary>
            /// The response handed to the controller; everything the controller writes lands in
            /// this object.
            /// </summary>
            public Web.Descarga R;
            public override HttpResponseBase Response { get { return R; } }
        }

        readonly VaultController vault = new VaultController();
        readonly Web.Descarga salida = new Web.Descarga();

        /// <summary>
        /// Runs for every instance, so a second VaultControllerTests gives a controller with an
        /// empty output of its own.
        /// </summary>
        public VaultControllerTests() { vault.ControllerContext = new ControllerContext(new Contexto { R = salida }, new RouteData(), vault); }

        /// <summary>The series and folio of an issued voucher to the general public.</summary>
        static string Emitido()
        {
            var c = new ComprobantesController().EmitirComprobante(new EmitirComprobanteModel { comprobante = new Comprobante { Conceptos = new Conceptos {
                new Concepto { Cantidad = 1, Precio = 9 } } } });
            return c.Serie + c.Folio;
        }

        static string Destino(ActionResult r) { var v = ((RedirectToRouteResult)r).RouteValues; return v["action"] + ":" + v["id"]; }

        [Fact]
        public void Download_EncodedInvoice_Zip_OrBackToThePage()
        {
            Web.SignIn();
            var f = Emitido();
            // The download code is the RFC and the series-folio joined by a colon, in UTF-8
            // Base64. Download splits it back into the model.
            var enc = Convert.ToBase64String(Encoding.UTF8.GetBytes("XAXX010101000:" + f));
            var m = (DescargarModel)((ViewResult)vault.Download(enc)).Model;
            Assert.Equal("XAXX010101000 " + f, m.RFC + " " + m.Factura);
            // An empty code gives a model with no RFC.
            Assert.Null(((DescargarModel)((ViewResult)vault.Download("")).Model).RFC);
            // After writing the zip with the PDF and XML, DownloadZip redirects back to Download
            // with the same encoded code.
            Assert.Equal("Download:" + enc, Destino(vault.DownloadZip("XAXX010101000", f)));
            var zip = Encoding.ASCII.GetString(salida.Salida.ToArray());
            Assert.Contains(f + ".pdf", zip);
            Assert.Contains(f + ".xml", zip);
            // An unknown folio still redirects to Download, but its fresh output gets no voucher
            // files.
            var otra = new VaultControllerTests();
            Assert.StartsWith("Download:", Destino(otra.vault.DownloadZip("XAXX010101000", "NO" + f)));
            Assert.DoesNotContain("cfdi", Encoding.ASCII.GetString(otra.salida.Salida.ToArray()));
        }

        [Fact]
        public void DownloadPdfXml_Sent_PathOutsideRefused()
        {
            Web.SignIn();
            var f = Emitido();
            Assert.IsType<ViewResult>(vault.DownloadXml("XAXX010101000", f));
            // salida.Archivo holds the path of the file that was sent.
            Assert.EndsWith("cfdiXAXX010101000" + f + ".xml", salida.Archivo);
            vault.DownloadPdf("XAXX010101000", f);
            Assert.StartsWith("%PDF", File.ReadAllText(salida.Archivo));
            // An RFC holding parent-directory segments makes DownloadPdf throw.
            Assert.Throws<Exception>(() => vault.DownloadPdf("/../../../x", f));
        }

        [Fact]
        public void EstadoDeCuenta_Pdf_UnknownBackToPage_Screens()
        {
            Web.SignIn();
            var s = Guid.NewGuid().ToString("N").Substring(0, 20);
            // A credit request with a unique 20-character id. An unknown id instead redirects to
            // Downloadedocuenta with a message as the id.
            Db.Execute("INSERT INTO Ordennuevocredito (Solicitud, IdCliente, IdVenta, Importe, Fecha) VALUES (@s, 0, 0, 500, NOW())", new { s });
            Assert.Equal(s, ((DescargarModelEstadodecuenta)((ViewResult)vault.Downloadedocuenta(s)).Model).SOLICITUD);
            vault.Downloadpdfedocuenta(s);
            Assert.StartsWith("%PDF", File.ReadAllText(salida.Archivo));
            Assert.Equal("Downloadedocuenta:No existe solicitud", Destino(vault.Downloadpdfedocuenta("x" + s)));
            Assert.IsType<UserProfile>(((ViewResult)vault.GestionComprobantes()).Model);
            Assert.IsType<UserProfile>(((ViewResult)vault.Consulta()).Model);
        }
    }
}
