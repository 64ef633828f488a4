// The one small PDF writer (over PDFsharp 6.2.4) that every PDF stand-in uses (the report renderers,
// the CFDI printers): a title, "name: value" lines and tables of rows, on as many letter pages as needed.
// Tabla.De turns a data source (DataSet, DataTable, a list or one object) into such tables.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace Nyx.Stubs
{
    /// <summary>A table to print: a caption (may be empty), column names and rows of cell texts.</summary>
    public class Tabla
    {
        public string Titulo { get; set; }
        public List<string> Columnas { get; } = new List<string>();
        public List<string[]> Filas { get; } = new List<string[]>();

        public Tabla(string titulo, IEnumerable<string> columnas)
        {
            Titulo = titulo;
            Columnas.AddRange(columnas);
        }

        /// <summary>Adds a row; values in column order, written as text.</summary>
        public void Agregar(params object[] valores)
        {
            Filas.Add(valores.Select(v => Texto(v, null)).ToArray());
        }

        /// <summary>
        /// The tables of a data source: one per DataTable of a DataSet; a DataTable's columns and rows; for a
        /// list, one row per item with its public properties as columns (a nested object's as "Prop.Sub");
        /// for one object, a row of its properties plus a table per list property that is not in omitir.
        /// </summary>
        public static List<Tabla> De(string titulo, object datos, IFormatProvider cultura = null, ICollection<object> omitir = null)
        {
            var tablas = new List<Tabla>();
            if (datos == null || datos is DBNull) return tablas;
            if (datos is DataSet ds)
            {
                foreach (DataTable t in ds.Tables) tablas.AddRange(De(t.TableName, t, cultura));
            }
            else if (datos is DataTable dt)
            {
                var tabla = new Tabla(titulo, dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                foreach (DataRow r in dt.Rows)
                    if (r.RowState != DataRowState.Deleted) tabla.Filas.Add(r.ItemArray.Select(v => Texto(v, cultura)).ToArray());
                tablas.Add(tabla);
            }
            else if (EsSimple(datos.GetType()))
            {
                var tabla = new Tabla(titulo, new[] { "Valor" });
                tabla.Filas.Add(new[] { Texto(datos, cultura) });
                tablas.Add(tabla);
            }
            else if (datos is IEnumerable lista)
            {
                tablas.Add(DeFilas(titulo, lista.Cast<object>(), cultura));
            }
            else
            {
                tablas.Add(DeFilas(titulo, new[] { datos }, cultura));
                foreach (var p in Propiedades(datos.GetType()).Where(p => EsLista(p.PropertyType)))
                {
                    var v = Leer(p, datos);
                    if (v != null && (omitir == null || !omitir.Any(o => ReferenceEquals(o, v))))
                        tablas.AddRange(De(p.Name, v, cultura));
                }
            }
            return tablas;
        }

        static Tabla DeFilas(string titulo, IEnumerable<object> items, IFormatProvider cultura)
        {
            var columnas = new List<string>();
            var filas = new List<Dictionary<string, object>>();
            foreach (var item in items)
            {
                var campos = new Dictionary<string, object>();
                if (item == null || EsSimple(item.GetType())) campos["Valor"] = item;
                else Campos(item, "", 1, campos);
                foreach (var k in campos.Keys) if (!columnas.Contains(k)) columnas.Add(k);
                filas.Add(campos);
            }
            var tabla = new Tabla(titulo, columnas);
            foreach (var f in filas)
                tabla.Filas.Add(columnas.Select(c => f.TryGetValue(c, out var v) ? Texto(v, cultura) : "").ToArray());
            return tabla;
        }

        static void Campos(object o, string prefijo, int niveles, Dictionary<string, object> campos)
        {
            foreach (var p in Propiedades(o.GetType()))
            {
                if (EsSimple(p.PropertyType)) campos[prefijo + p.Name] = Leer(p, o);
                else if (niveles > 0 && !typeof(IEnumerable).IsAssignableFrom(p.PropertyType) && p.PropertyType != typeof(object))
                {
                    var v = Leer(p, o);
                    if (v != null) Campos(v, prefijo + p.Name + ".", niveles - 1, campos);
                }
            }
        }

        static IEnumerable<PropertyInfo> Propiedades(Type t)
        {
            return t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0);
        }

        static object Leer(PropertyInfo p, object o)
        {
            try { return p.GetValue(o, null); }
            catch (TargetInvocationException) { return null; }
        }

        static bool EsLista(Type t)
        {
            return t != typeof(string) && t != typeof(byte[]) && typeof(IEnumerable).IsAssignableFrom(t);
        }

        static bool EsSimple(Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)
                || t == typeof(DateTimeOffset) || t == typeof(TimeSpan) || t == typeof(Guid);
        }

        /// <summary>A value as cell text: empty for null, a date without its time when it has none.</summary>
        public static string Texto(object v, IFormatProvider cultura)
        {
            cultura = cultura ?? CultureInfo.CurrentCulture;
            if (v == null || v is DBNull) return "";
            if (v is DateTime d) return d.ToString(d.TimeOfDay == TimeSpan.Zero ? "d" : "g", cultura);
            if (v is IFormattable f) return f.ToString(null, cultura);
            return v.ToString();
        }
    }

    /// <summary>Writes a title, "name: value" lines and tables to a PDF (bytes or a file).</summary>
    public static class Pdf
    {
        const double Margen = 40, Tam = 8, MinColumna = 45;

        static Pdf()
        {
            if (GlobalFontSettings.FontResolver == null)
                GlobalFontSettings.FontResolver = new PdfSharp.Snippets.Font.FailsafeFontResolver();
        }

        public static byte[] Crear(string titulo, IEnumerable<KeyValuePair<string, object>> lineas, IEnumerable<Tabla> tablas)
        {
            var doc = new PdfDocument();
            doc.Info.Title = titulo ?? "";
            var e = new Escritor(doc);
            e.Linea(titulo ?? "", e.Titulo);
            foreach (var l in lineas ?? Enumerable.Empty<KeyValuePair<string, object>>())
                e.Parrafo(l.Key + ": " + Tabla.Texto(l.Value, null), e.Normal);
            foreach (var t in tablas ?? Enumerable.Empty<Tabla>())
                e.Tabla(t);
            e.Cerrar();
            using (var ms = new MemoryStream())
            {
                doc.Save(ms, false);
                return ms.ToArray();
            }
        }

        /// <summary>Writes the PDF to ruta, creating its folder when missing.</summary>
        public static void Guardar(string ruta, string titulo, IEnumerable<KeyValuePair<string, object>> lineas, IEnumerable<Tabla> tablas)
        {
            var carpeta = Path.GetDirectoryName(Path.GetFullPath(ruta));
            Directory.CreateDirectory(carpeta);
            File.WriteAllBytes(ruta, Crear(titulo, lineas, tablas));
        }

        sealed class Escritor
        {
            readonly PdfDocument doc;
            XGraphics g;
            double y, ancho, fondo;
            public readonly XFont Titulo = new XFont("Arial", 14, XFontStyleEx.Bold);
            public readonly XFont Subtitulo = new XFont("Arial", 10, XFontStyleEx.Bold);
            public readonly XFont Normal = new XFont("Arial", Tam, XFontStyleEx.Regular);
            public readonly XFont Negrita = new XFont("Arial", Tam, XFontStyleEx.Bold);

            public Escritor(PdfDocument doc)
            {
                this.doc = doc;
                Pagina();
            }

            void Pagina()
            {
                g?.Dispose();
                var p = doc.AddPage();
                p.Size = PdfSharp.PageSize.Letter;
                g = XGraphics.FromPdfPage(p);
                ancho = p.Width.Point - 2 * Margen;
                fondo = p.Height.Point - Margen;
                y = Margen;
            }

            static double Alto(XFont f) { return f.Size * 1.35; }

            void Espacio(double h) { if (y + h > fondo) Pagina(); }

            public void Linea(string s, XFont f, double x = 0)
            {
                Espacio(Alto(f));
                g.DrawString(s, f, XBrushes.Black, Margen + x, y, XStringFormats.TopLeft);
                y += Alto(f);
            }

            /// <summary>Word-wrapped text over the page width.</summary>
            public void Parrafo(string s, XFont f)
            {
                var linea = "";
                foreach (var palabra in s.Replace("\r", "").Replace("\n", " ").Split(' '))
                {
                    var prueba = linea.Length == 0 ? palabra : linea + " " + palabra;
                    if (linea.Length > 0 && g.MeasureString(prueba, f).Width > ancho)
                    {
                        Linea(linea, f);
                        linea = palabra;
                    }
                    else linea = prueba;
                }
                Linea(Cortar(linea, f, ancho), f);
            }

            string Cortar(string s, XFont f, double w)
            {
                s = (s ?? "").Replace("\r", "").Replace("\n", " ");
                if (g.MeasureString(s, f).Width <= w) return s;
                while (s.Length > 0 && g.MeasureString(s + "...", f).Width > w) s = s.Substring(0, s.Length - 1);
                return s + "...";
            }

            /// <summary>A grid when the columns fit and there are several rows; else each row as "column: value" text.</summary>
            public void Tabla(Tabla t)
            {
                y += Alto(Normal) / 2;
                if (!string.IsNullOrEmpty(t.Titulo)) Linea(t.Titulo, Subtitulo);
                if (t.Filas.Count == 0)
                {
                    Linea("Sin registros", Normal);
                    return;
                }
                var n = Math.Max(1, t.Columnas.Count);
                if (t.Filas.Count == 1 || ancho / n < MinColumna)
                {
                    foreach (var f in t.Filas)
                    {
                        Parrafo(string.Join("   ", t.Columnas.Select((c, i) => c + ": " + f[i])), Normal);
                        y += Alto(Normal) / 3;
                    }
                    return;
                }
                var w = ancho / n;
                Encabezado(t, w);
                foreach (var f in t.Filas)
                {
                    if (y + Alto(Normal) > fondo)
                    {
                        Pagina();
                        Encabezado(t, w);
                    }
                    for (var i = 0; i < n && i < f.Length; i++)
                        g.DrawString(Cortar(f[i], Normal, w - 3), Normal, XBrushes.Black, Margen + i * w, y, XStringFormats.TopLeft);
                    y += Alto(Normal);
                }
            }

            void Encabezado(Tabla t, double w)
            {
                Espacio(2 * Alto(Negrita));
                for (var i = 0; i < t.Columnas.Count; i++)
                    g.DrawString(Cortar(t.Columnas[i], Negrita, w - 3), Negrita, XBrushes.Black, Margen + i * w, y, XStringFormats.TopLeft);
                y += Alto(Negrita);
                g.DrawLine(XPens.Gray, Margen, y - 1, Margen + ancho, y - 1);
            }

            public void Cerrar() { g?.Dispose(); }
        }
    }
}
