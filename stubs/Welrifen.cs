// Stand-in for the WELRIFEN CFDI printer (CreaPDF of CFDI 3.3 and 3.2), a plain renderer: it writes the main
// fields of a CFDI XML (issuer, receiver, UUID, totals) and its lines to a PDF at the path asked, through
// Nyx.Stubs.Pdf; the logo image is not drawn and nothing is opened.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;
using Nyx.Stubs;

namespace WELRIFEN
{
    static class Cfdi
    {
        /// <summary>An attribute by name in either version's spelling (3.2 writes them in lower case).</summary>
        static string Atributo(XElement e, string nombre)
        {
            return e?.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, nombre, StringComparison.OrdinalIgnoreCase))?.Value ?? "";
        }

        public static void Imprimir(string rutaXML, string rutaPDF)
        {
            var xml = XDocument.Load(rutaXML);
            Func<string, XElement> nodo = n => xml.Descendants().FirstOrDefault(x => x.Name.LocalName == n);
            var c = xml.Root;
            var lineas = new List<KeyValuePair<string, object>>();
            foreach (var campo in new[] { "Emisor", "Receptor" })
                lineas.Add(new KeyValuePair<string, object>(campo, Atributo(nodo(campo), "Rfc") + " " + Atributo(nodo(campo), "Nombre")));
            lineas.Add(new KeyValuePair<string, object>("UUID", Atributo(nodo("TimbreFiscalDigital"), "UUID")));
            foreach (var campo in new[] { "Serie", "Folio", "Fecha", "Moneda", "SubTotal", "Total" })
                lineas.Add(new KeyValuePair<string, object>(campo, Atributo(c, campo)));
            var conceptos = new Tabla("Conceptos", new[] { "Cantidad", "Descripcion", "ValorUnitario", "Importe" });
            foreach (var x in xml.Descendants().Where(x => x.Name.LocalName == "Concepto"))
                conceptos.Agregar(conceptos.Columnas.Select(n => (object)Atributo(x, n)).ToArray());
            Pdf.Guardar(rutaPDF, "CFDI " + Atributo(c, "Version"), lineas, new[] { conceptos });
        }
    }
}

namespace WELRIFEN.V33
{
    public class CreaPDF
    {
        public CreaPDF(string rutaXML, string rutaPDF, Image imagen, bool abrir)
        {
            Cfdi.Imprimir(rutaXML, rutaPDF);
        }
    }
}

namespace WELRIFEN.V32
{
    public class CreaPDF
    {
        public CreaPDF(string rutaXML, string rutaPDF, Image imagen)
        {
            Cfdi.Imprimir(rutaXML, rutaPDF);
        }
    }
}
