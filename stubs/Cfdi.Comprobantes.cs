// Stand-in for the electronic-invoice (CFDI) service, the customer vouchers' part: issuing stamps a voucher (Timbrar, see
// stubs/Cfdi.cs), writes cfdi<Rfc><Serie><Folio>.xml under the APL.XMLPath setting and its PDF (printed from the XML as
// the WELRIFEN stand-in prints one) under APL.PDFPath, and mails the PDF when given an e-mail address (Correo, stubs/Cfdi.Reportes.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using Telnotra.Configuration;
using Telnotra.Helpers;

namespace ApalachesFacturas.generacionfactura
{
    /// <summary>A voucher as the service takes it; Tipo: I (income) or E (expense); UUID empty: not stamped.</summary>
    public class DatosCfdi
    {
        public string Tipo { get; set; }
        public string Serie { get; set; }
        public uint Folio { get; set; }
        public string Rfc { get; set; }
        public string Nombre { get; set; }
        public string UsoCFDI { get; set; }
        public string FormaPago { get; set; }
        public string MetodoPago { get; set; }
        public decimal Total { get; set; }
        public DateTime Fecha { get; set; }
        public string UUID { get; set; }
        internal readonly List<XElement> Conceptos = new List<XElement>();

        public void Agregar(decimal cantidad, string descripcion, decimal precio, decimal importe)
        {
            Conceptos.Add(new XElement(clscfd.Sat + "Concepto", clscfd.Attr("Cantidad", cantidad), clscfd.Attr("Descripcion", descripcion),
                clscfd.Attr("ValorUnitario", precio), clscfd.Attr("Importe", importe)));
        }
    }

    public partial class clscfd
    {
        internal static readonly XNamespace Sat = "http://www.sat.gob.mx/cfd/3", Tfd = "http://www.sat.gob.mx/TimbreFiscalDigital";

        internal static XAttribute Attr(string nombre, object valor)
        {
            return new XAttribute(nombre, valor is decimal d ? d.ToString("0.00####", CultureInfo.InvariantCulture) : valor ?? "");
        }

        static string Ruta(string clave, string archivo)
        {
            var carpeta = ResourceHelper.GetAppSetting(clave).ToString();
            Directory.CreateDirectory(carpeta);
            return carpeta + archivo;
        }

        /// <summary>
        /// Writes the voucher's XML (with its stamp when it has a UUID) under APL.XMLPath and its PDF under APL.PDFPath, both named
        /// prefijo + cfdi&lt;Rfc&gt;&lt;Serie&gt;&lt;Folio&gt;; returns that name.
        /// </summary>
        public static string EscribirCfdi(DatosCfdi d, string prefijo = "")
        {
            var nombre = prefijo + "cfdi" + d.Rfc + d.Serie + d.Folio;
            var xml = Ruta("APL.XMLPath", nombre + ".xml");
            new XDocument(new XElement(Sat + "Comprobante", new XAttribute(XNamespace.Xmlns + "cfdi", Sat), new XAttribute(XNamespace.Xmlns + "tfd", Tfd),
                Attr("Version", "3.3"), Attr("Serie", d.Serie), Attr("Folio", d.Folio), Attr("Fecha", d.Fecha.ToString("s")), Attr("TipoDeComprobante", d.Tipo),
                Attr("FormaPago", d.FormaPago), Attr("MetodoPago", d.MetodoPago), Attr("SubTotal", d.Total), Attr("Total", d.Total), Attr("Moneda", "MXN"),
                new XElement(Sat + "Emisor", Attr("Nombre", ConfigHelper.GetString("Nyx.Company"))),
                new XElement(Sat + "Receptor", Attr("Rfc", d.Rfc), Attr("Nombre", d.Nombre), Attr("UsoCFDI", d.UsoCFDI)),
                new XElement(Sat + "Conceptos", d.Conceptos),
                string.IsNullOrEmpty(d.UUID) ? null : new XElement(Sat + "Complemento", new XElement(Tfd + "TimbreFiscalDigital", Attr("Version", "1.1"),
                    Attr("UUID", d.UUID), Attr("FechaTimbrado", d.Fecha.ToString("s")))))).Save(xml);
            WELRIFEN.Cfdi.Imprimir(xml, Ruta("APL.PDFPath", nombre + ".pdf"));
            return nombre;
        }

        /// <summary>
        /// Issues the voucher: stamps it (its UUID and Fecha) unless it is a preview, writes its files and, with an e-mail address,
        /// mails the PDF through the mail settings of Web.config. Returns the files' name.
        /// </summary>
        public static string Emitir(DatosCfdi d, string email, bool preview)
        {
            var fecha = DateTime.Now;
            d.UUID = preview ? "" : Timbrar(d.Rfc, d.Total, out fecha);
            d.Fecha = fecha;
            var nombre = EscribirCfdi(d);
            if (!string.IsNullOrWhiteSpace(email))
                Correo(email, "CFDI " + d.Serie + d.Folio, "Se adjunta el comprobante " + d.Serie + d.Folio + ".", Ruta("APL.PDFPath", nombre + ".pdf"));
            return nombre;
        }
    }
}
