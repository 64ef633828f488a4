/*
 * Serves invoice files and account-statement PDFs for download, plus the forms that request them.
 * Download and DownloadZip share a token: the Base64 of the UTF-8 text "rfc:factura". The POST
 * actions build that token, use it as the attachment file name, and redirect back to Download with
 * it so the form reopens with the same values. File paths are the configured PDF or XML folder
 * plus "cfdi" + rfc + factura. EstaDentroDeCarpeta must approve each path before it is read.
 */
using TorrevelFacturas.ServiceReference1;
using ICSharpCode.SharpZipLib.Zip;
using Nyx.Models;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Web.Mvc;
using Telnotra.Helpers;
using Telnotra.Security;

namespace Nyx.Controllers
{
    /// <summary>
    /// Actions marked AllowAnonymous skip this class-level filter; DownloadPdf, DownloadXml,
    /// GestionComprobantes and Consulta do not.
    /// </summary>
    [TelnotraAuthorize]
    public class VaultController : Controller
    {
        // GET: /Vault/Download/:id

        [HttpGet]
        [AllowAnonymous]
        public ActionResult Download(string id)
        {
            DescargarModel model;
            if (string.IsNullOrEmpty(id))
            {
                model = new DescargarModel();
            }
            else
            {
                byte[] bdatos;
                // Decodes the token that the POST actions produce, e.g. "ABC:123" becomes
                // "QUJDOjEyMw==" and decodes back to "ABC:123".
                try { bdatos = Convert.FromBase64String(id); }
                catch (FormatException) { return View(new DescargarModel()); } // not a link of this page: the empty form
                string cadenaExtremo = System.Text.Encoding.UTF8.GetString(bdatos, 0, bdatos.Length);
                if (ModelState.IsValid && !string.IsNullOrEmpty(cadenaExtremo))
                {
                    // Splits at the first colon, so RFC is "ABC" and Factura is "123"; any later
                    // colons stay in Factura. A missing or leading colon (pos -1 or 0) gives an
                    // empty model.
                    int pos = cadenaExtremo.IndexOf(":");
                    model =    pos > 0 ? new DescargarModel {
                           RFC=cadenaExtremo.Substring(0,pos),
                           Factura= cadenaExtremo.Substring(pos+1) }: new DescargarModel();
                }
                else
                    model = new DescargarModel() ;
            }
            return View(model);
        }

        [HttpGet]
        [AllowAnonymous]
        public ActionResult Downloadedocuenta(string id)
        {
            DescargarModelEstadodecuenta model;
      
                // Any non-empty id is shown as the request number, including the "No existe
                // solicitud" text that Downloadpdfedocuenta sends on failure.
                if (string.IsNullOrEmpty(id))
                    {
                        model = new DescargarModelEstadodecuenta();
                    }
                else
                    {
                        model = new DescargarModelEstadodecuenta {
                                 SOLICITUD= id };
                    }
            return View(model);
        }
        [HttpPost]
        [AllowAnonymous]
        public ActionResult DownloadZip(string rfc, string factura)
        {          
            string cadena = rfc ;
            cadena += ":"+factura ;
            var bCadena = Encoding.UTF8.GetBytes(cadena);
            // Rebuilds the Download token from the posted fields, so every redirect below reopens
            // the form with the same rfc and factura.
            string enc = Convert.ToBase64String(bCadena);

            var Files = new List<string>();
            var FilePDF = ResourceHelper.GetAppSetting("APL.PDFPath").ToString() + "cfdi" + rfc + factura + ".pdf";
            Files.Add(FilePDF);
            var FileXML = ResourceHelper.GetAppSetting("APL.XMLPath").ToString() + "cfdi" + rfc + factura + ".xml";
            Files.Add(FileXML);

            // Headers are set before any entry is written, because the zip is streamed straight
            // into the response body.
            Response.AddHeader("Content-Disposition", "attachment; filename=" + enc + ".zip");
            Response.ContentType = "application/zip";
            
            // The PDF is always added first and the XML second; failing either check or read stops
            // the loop and redirects.
            using (ZipOutputStream zipOutputStream = new ZipOutputStream(Response.OutputStream))
            {
                foreach (var filePath in Files)
                {
                    try
                    {
                        // Picks the folder by comparing with FilePDF, so each path is checked
                        // against its own configured root.
                        string carpeta = filePath == FilePDF
                            ? ResourceHelper.GetAppSetting("APL.PDFPath").ToString()
                            : ResourceHelper.GetAppSetting("APL.XMLPath").ToString();
                        if (!EstaDentroDeCarpeta(carpeta, filePath))
                        {
                            return RedirectToAction("Download", new { id = enc });
                        }
                        byte[] fileData = System.IO.File.ReadAllBytes(filePath);
                        ZipEntry zipEntry = new ZipEntry(Path.GetFileName(filePath));
                        // Setting Size from the bytes already read lets the entry header carry the
                        // exact length.
                        zipEntry.Size = fileData.Length;
                        zipOutputStream.PutNextEntry(zipEntry);
                        zipOutputStream.Write(fileData, 0, fileData.Length);
                    }
                    catch (Exception)
                    {
                        return RedirectToAction("Download", new { id = enc });
                    }
                }
                zipOutputStream.Flush();
                zipOutputStream.Close();
            }
            Response.End();
            return RedirectToAction("Download", new { id = enc });
        }

        [HttpPost]
        [AllowAnonymous]
        public ActionResult Downloadpdfedocuenta( string SOLICITUD)
        {
            SfacturacionClient _Facturacion = new SfacturacionClient();
            // The first two arguments are always empty; only SOLICITUD identifies the statement.
            // The call sits outside the try, so a service failure is not turned into a redirect.
            Generaciondesaldoimpreso resultado = _Facturacion.generaciondesaldoimpreso("", "", SOLICITUD);
            try
            {
                string archivoPDF = resultado.Archivopdf;
                // Archivopdf is a server-side path returned by the service; a null result or a
                // missing file throws and falls into the catch.
                System.IO.FileInfo file = new System.IO.FileInfo(archivoPDF);
                Response.AddHeader("Content-Disposition", "attachment; filename=edocuenta.pdf");
                Response.ContentType = "application/octet-stream";
                Response.WriteFile(file.FullName);
                Response.End();
            }
            catch (Exception)
            {
                // This id is not a Base64 token; Downloadedocuenta shows it as the request value.
                return RedirectToAction("Downloadedocuenta", new { id = "No existe solicitud" });
            }
            return RedirectToAction("Downloadedocuenta", new { id = resultado});
        }

        [HttpPost]

        public ActionResult DownloadPdf(string rfc, string factura)
        {
            string cadena = rfc;
            cadena += ":" + factura;
            var bCadena = Encoding.UTF8.GetBytes(cadena);
            string enc = Convert.ToBase64String(bCadena);
            try
            {
                var FilePath = ResourceHelper.GetAppSetting("APL.PDFPath").ToString() + "cfdi" + rfc + factura + ".pdf";
                // A path that resolves outside the PDF folder is treated like a missing file, so
                // it takes the same exception route.
                if (!EstaDentroDeCarpeta(ResourceHelper.GetAppSetting("APL.PDFPath").ToString(), FilePath))
                {
                    throw new FileNotFoundException();
                }
                System.IO.FileInfo file = new System.IO.FileInfo(FilePath);
                Response.AddHeader("Content-Disposition", "attachment; filename=" + enc + ".pdf");
                Response.ContentType = "application/octet-stream";
                Response.WriteFile(file.FullName);
                Response.End();
            }
            catch ( Exception ex)
            {
              // Any failure is rethrown as a plain Exception carrying only the original message.
              throw  new Exception( ex.Message);
            }

            return View();
        }

        [HttpPost]
        public ActionResult DownloadXml(string rfc, string factura)
        {
            string cadena = rfc;
            cadena += ":" + factura;
            var bCadena = Encoding.UTF8.GetBytes(cadena);
            string enc = Convert.ToBase64String(bCadena);
            try
            {
                var FilePath = ResourceHelper.GetAppSetting("APL.XMLPath").ToString() + "cfdi" + rfc + factura + ".xml";
                // Same rule as DownloadPdf, checked against the XML folder.
                if (!EstaDentroDeCarpeta(ResourceHelper.GetAppSetting("APL.XMLPath").ToString(), FilePath))
                {
                    throw new FileNotFoundException();
                }
                System.IO.FileInfo file = new System.IO.FileInfo(FilePath);
                Response.AddHeader("Content-Disposition", "attachment; filename=" + enc + ".xml");
                Response.ContentType = "application/octet-stream";
                Response.WriteFile(file.FullName);
                Response.End();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return View();
        }

        [HttpGet]
        public ActionResult GestionComprobantes()
        {
            // Both pages get the profile of the current signed-in user as their model.
            return View(UserProfile.Current);
        }
        [HttpGet]
        public ActionResult Consulta()
        {
            return View(UserProfile.Current);
        }

        private static bool EstaDentroDeCarpeta(string carpeta, string ruta)
        {
            // Getting the directory of folder + "cfdi" keeps the folder's own path even when its
            // trailing separator is missing. For example, "C:\pdf\" and "C:\pdf" both give
            // "C:\pdf".
            string directorioBase = Path.GetDirectoryName(Path.GetFullPath((carpeta ?? string.Empty) + "cfdi"));
            // The trailing separator keeps a sibling folder such as "C:\pdfx" from passing as
            // "C:\pdf".
            if (!directorioBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
                directorioBase += Path.DirectorySeparatorChar;
            string rutaCompleta = Path.GetFullPath(ruta);
            // GetFullPath resolves ".." segments first, so a name that climbs out of the folder
            // fails this prefix test; the comparison ignores case.
            return rutaCompleta.StartsWith(directorioBase, StringComparison.OrdinalIgnoreCase);
        }
    }
}
