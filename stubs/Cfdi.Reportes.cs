// Stand-in for the electronic-invoice (CFDI) service, the reports' part: the transfer voucher of a transport order
// (stamped once, its XML and PDF written as EscribirCfdi writes them), the purchase order and the credit-note request mailed through
// Web.config's mail settings, and the cash-cut and supplier journals printed as PDFs under APL.PDFPath.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Mail;
using Nyx.Stubs;
using Telnotra.Configuration;
using Telnotra.Mail;
using static Telnotra.Connect.ZConnectGlobals;

namespace ApalachesFacturas.generacionfactura
{
    public partial class clscfd
    {
        /// <summary>
        /// Issues the transfer voucher (the project's EmisionComprobante: Id, Serie, Folio, RFC, Timbre) of a transport order (its
        /// Entregas: IdArticulo, Descripcion, Cantidad are the lines): stamps it unless it has a stamp already or is a preview, and
        /// writes its files; conCosto prints, unstamped, a copy named "Rep"... whose lines carry the articles' cost. formato: only "0".
        /// Returns a new voucher of its type with the stamp (UUID empty when none) and the files' names.
        /// </summary>
        public static T FACTURAdatos<T>(T comprobante, bool vistaPrevia, bool conCosto, object orden, string formato) where T : new()
        {
            dynamic c = comprobante, r = new T();
            var d = new DatosCfdi { Tipo = "T", Serie = c.Serie, Folio = c.Folio, Rfc = c.RFC, Nombre = ConfigHelper.GetString("Nyx.Company"), UsoCFDI = "P01",
                UUID = c.Timbre?.UUID ?? "", Fecha = c.Timbre?.Fecha ?? DateTime.Now };
            using (var cn = Abrir())
                foreach (dynamic e in (IEnumerable<object>)((dynamic)orden).Entregas)
                {
                    decimal cantidad = e.Cantidad, costo = 0;
                    if (cantidad < 1) continue;
                    if (conCosto) costo = Convert.ToDecimal(Comando(cn, "SELECT Costo FROM Articulo WHERE Id = @p0", (object)e.IdArticulo).ExecuteScalar() ?? 0m);
                    d.Agregar(cantidad, (string)e.Descripcion, costo, cantidad * costo);
                    d.Total += cantidad * costo;
                }
            if (d.UUID == "" && !vistaPrevia && !conCosto)
            {
                DateTime fecha;
                d.UUID = Timbrar(d.Rfc, d.Total, out fecha);
                d.Fecha = fecha;
            }
            var nombre = EscribirCfdi(d, conCosto ? "Rep" : "");
            r.Id = c.Id;
            r.Serie = d.Serie;
            r.Folio = d.Folio;
            r.RFC = d.Rfc;
            r.NombreXML = nombre + ".xml";
            r.NombrePDF = nombre + ".pdf";
            r.Timbre = (dynamic)Activator.CreateInstance(typeof(T).GetProperty("Timbre").PropertyType);
            r.Timbre.IdComprobante = c.Id;
            r.Timbre.UUID = d.UUID;
            r.Timbre.Fecha = d.Fecha;
            return r;
        }

        /// <summary>Mails the file (a PDF) to the addresses of para (separated by ; or ,) through the mail settings of Web.config.</summary>
        static bool Correo(string para, string asunto, string cuerpo, string archivo)
        {
            try
            {
                var correo = new MailItem(asunto, cuerpo, para);
                using (correo.Message)
                {
                    correo.Message.Attachments.Add(new Attachment(archivo, "application/pdf"));
                    return correo.Send();
                }
            }
            catch (FormatException ex)
            {
                Telnotra.Log.LogManager.Log(ex);
                return false;
            }
        }

        /// <summary>Mails the purchase order's PDF (archivo: the HASH of its download file) to para; the SMTP arguments give way to Web.config's.</summary>
        public static bool MandarCorreoOrdenCompra(string de, string para, string servidor, string usuario, string clave, string archivo)
        {
            return Correo(para, "Orden de compra", "Se adjunta la orden de compra.", Telnotra.Helpers.DownloadManager.GetFile(archivo).Filepath);
        }

        /// <summary>Mails the credit-note request's PDF (archivo, under APL.PDFPath) to para; the SMTP arguments give way to Web.config's.</summary>
        public static bool mandarcorreoSolicitud(string de, string para, string servidor, string usuario, string clave, string archivo)
        {
            return Correo(para, "Solicitud de nota de crédito", "Se adjunta la solicitud de nota de crédito.", Ruta("APL.PDFPath", archivo));
        }

        static string Poliza(string archivo, string titulo, DataSet ds, params object[] datos)
        {
            var lineas = new List<KeyValuePair<string, object>>();
            for (var i = 0; i < datos.Length; i += 2) lineas.Add(new KeyValuePair<string, object>((string)datos[i], datos[i + 1]));
            Pdf.Guardar(Ruta("APL.PDFPath", archivo), titulo, lineas, Tabla.De("", ds));
            return archivo;
        }

        /// <summary>The cash cut's journal as a PDF under APL.PDFPath; its file name.</summary>
        public static string ImprimePoliza(DataSet ds, int idSucursal, DateTime fecha, string nombre)
        {
            return Poliza("Poliza" + idSucursal + "-" + fecha.ToString("yyyyMMdd") + ".pdf", "Póliza del corte de caja", ds, "Sucursal", nombre ?? idSucursal.ToString(), "Fecha", fecha.Date);
        }

        /// <summary>The journal of the supplier payments of the day as a PDF under APL.PDFPath; its file name.</summary>
        public static string ImprimePolizaprov(DataSet ds, DateTime fecha, string cuenta, string referencia)
        {
            var clave = new string((cuenta + "-" + referencia).Where(ch => char.IsLetterOrDigit(ch) || ch == '-').ToArray());
            return Poliza("PolizaProv" + fecha.ToString("yyyyMMdd") + "-" + clave + ".pdf", "Póliza de pagos a proveedores", ds, "Fecha", fecha.Date, "Cuenta", cuenta,
                "Referencia", referencia);
        }
    }
}
