// Stand-in for Telerik.Reporting, a plain renderer: a report holds its data source, parameters and the
// designer items (sections, text boxes, panels, sub-reports; their layout and style are kept, not drawn).
// Rendering writes the report's name, its parameters and the rows of its data source and of its
// sub-reports' data sources as a PDF (through Nyx.Stubs.Pdf) or as an HTML fragment for the viewer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using Nyx.Stubs;
using Telerik.Reporting.Drawing;

namespace Telerik.Reporting
{
    public class ReportItemBase
    {
        public string Name { get; set; }
        public ItemCollection Items { get; } = new ItemCollection();
        public Style Style { get; } = new Style();
    }

    public class ItemCollection : Collection<ReportItemBase>
    {
        public void AddRange(IEnumerable<ReportItemBase> items)
        {
            foreach (var i in items) Add(i);
        }
    }

    public class ReportItem : ReportItemBase
    {
        public PointU Location { get; set; }
        public SizeU Size { get; set; }
    }

    public class TextBox : ReportItem
    {
        public string Value { get; set; }
        public string Format { get; set; }
    }

    public class Panel : ReportItem { }

    /// <summary>Hosts another report; DataSource reads and sets that report's data source.</summary>
    public class SubReport : ReportItem
    {
        public Report Report { get; set; }

        public object DataSource
        {
            get { return Report?.DataSource; }
            set { Report.DataSource = value; }
        }
    }

    public class ReportSectionBase : ReportItemBase
    {
        public Unit Height { get; set; }
    }

    public class DetailSection : ReportSectionBase { }
    public class ReportHeaderSection : ReportSectionBase { }
    public class ReportFooterSection : ReportSectionBase { }

    /// <summary>A data source declared in the designer: DataSource names a type (no rows) or holds the data.</summary>
    public class ObjectDataSource
    {
        public string Name { get; set; }
        public object DataSource { get; set; }
    }

    public enum ReportParameterType { Boolean, DateTime, Integer, Float, String }

    public class ReportParameter
    {
        public ReportParameter() { }

        public ReportParameter(string name, ReportParameterType type, object value)
        {
            Name = name;
            Type = type;
            Value = value;
        }

        public string Name { get; set; }
        public ReportParameterType Type { get; set; }
        public object Value { get; set; }
    }

    public class ReportParameterCollection : Collection<ReportParameter>
    {
        /// <summary>The parameter declared under that name.</summary>
        public ReportParameter this[string name]
        {
            get
            {
                var p = this.FirstOrDefault(x => x.Name == name);
                if (p == null) throw new KeyNotFoundException("Report parameter not declared: " + name);
                return p;
            }
        }

        public ReportParameter Add(string name, ReportParameterType type, object value)
        {
            var p = new ReportParameter(name, type, value);
            Add(p);
            return p;
        }
    }

    public class Report : ReportItemBase, ISupportInitialize
    {
        public Report() { Name = GetType().Name; }

        public object DataSource { get; set; }
        public ReportParameterCollection ReportParameters { get; } = new ReportParameterCollection();
        public CultureInfo Culture { get; set; }
        public PageSettings PageSettings { get; } = new PageSettings();
        public Unit Width { get; set; }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public abstract class ReportSource { }

    public class InstanceReportSource : ReportSource
    {
        public Report ReportDocument { get; set; }
    }
}

namespace Telerik.Reporting.Processing
{
    public class RenderingResult
    {
        public byte[] DocumentBytes { get; set; }
    }

    public class ReportProcessor
    {
        /// <summary>"PDF" gives a PDF; "HTML" or "HTML5" an HTML fragment (UTF-8) for the viewer.</summary>
        public RenderingResult RenderReport(string format, ReportSource reportSource, Hashtable deviceInfo)
        {
            // Only an InstanceReportSource is accepted, and any other source fails this cast with
            // InvalidCastException; Telerik's processor also renders type-, URI- and XML-based
            // report sources. deviceInfo is never read here, while Telerik takes rendering
            // settings from it.
            var r = ((InstanceReportSource)reportSource).ReportDocument;
            var subs = SubReportes(r).ToList();
            var cultura = r.Culture ?? CultureInfo.CurrentCulture;
            var lineas = r.ReportParameters.Select(p => new KeyValuePair<string, object>(p.Name, p.Value)).ToList();
            var tablas = Tabla.De("", Datos(r.DataSource), cultura, subs.Select(s => Datos(s.Report.DataSource)).ToList());
            foreach (var s in subs)
                tablas.AddRange(Tabla.De(s.Name ?? s.Report.Name, Datos(s.Report.DataSource), s.Report.Culture ?? cultura));
            var f = (format ?? "").ToUpperInvariant();
            if (f == "PDF") return new RenderingResult { DocumentBytes = Pdf.Crear(r.Name, lineas, tablas) };
            if (f == "HTML" || f == "HTML5") return new RenderingResult { DocumentBytes = Encoding.UTF8.GetBytes(Html(r.Name, lineas, tablas)) };
            // Any format other than PDF, HTML or HTML5 throws here, while Telerik also ships
            // renderers for formats such as XLSX, DOCX and CSV.
            throw new NotSupportedException("Rendering format not supported: " + format);
        }

        /// <summary>The sub-reports among the items, with theirs in turn.</summary>
        static IEnumerable<SubReport> SubReportes(ReportItemBase item)
        {
            foreach (var i in item.Items)
            {
                var s = i as SubReport;
                if (s != null && s.Report != null)
                {
                    yield return s;
                    foreach (var t in SubReportes(s.Report)) yield return t;
                }
                foreach (var t in SubReportes(i)) yield return t;
            }
        }

        static object Datos(object ds)
        {
            var o = ds as ObjectDataSource;
            if (o == null) return ds;
            return o.DataSource is string || o.DataSource is Type ? null : o.DataSource;
        }

        static string Html(string titulo, List<KeyValuePair<string, object>> lineas, List<Tabla> tablas)
        {
            Func<string, string> e = WebUtility.HtmlEncode;
            var sb = new StringBuilder("<div class=\"reporte\"><h3>" + e(titulo) + "</h3>");
            if (lineas.Count > 0)
            {
                sb.Append("<table class=\"parametros\">");
                foreach (var l in lineas) sb.Append("<tr><th>" + e(l.Key) + "</th><td>" + e(Tabla.Texto(l.Value, null)) + "</td></tr>");
                sb.Append("</table>");
            }
            foreach (var t in tablas)
            {
                if (!string.IsNullOrEmpty(t.Titulo)) sb.Append("<h4>" + e(t.Titulo) + "</h4>");
                sb.Append("<table class=\"datos\">");
                if (t.Filas.Count == 1)
                {
                    for (var i = 0; i < t.Columnas.Count; i++)
                        sb.Append("<tr><th>" + e(t.Columnas[i]) + "</th><td>" + e(t.Filas[0][i]) + "</td></tr>");
                }
                else
                {
                    sb.Append("<tr>" + string.Concat(t.Columnas.Select(c => "<th>" + e(c) + "</th>")) + "</tr>");
                    foreach (var f in t.Filas)
                        sb.Append("<tr>" + string.Concat(f.Select(c => "<td>" + e(c) + "</td>")) + "</tr>");
                }
                sb.Append("</table>");
            }
            return sb.Append("</div>").ToString();
        }
    }
}

namespace Telerik.Reporting.Drawing
{
    /// <summary>
    /// Only centimetres, millimetres and points exist in this stub, and Unit does no conversion or
    /// arithmetic; Telerik's UnitType also has inches and pixels.
    /// </summary>
    public enum UnitType { Cm, Mm, Point }

    public struct Unit
    {
        public Unit(double value, UnitType type)
        {
            Value = value;
            Type = type;
        }

        public double Value { get; }
        public UnitType Type { get; }

        public static Unit Cm(double value) { return new Unit(value, UnitType.Cm); }
        public static Unit Mm(double value) { return new Unit(value, UnitType.Mm); }
        public static Unit Point(double value) { return new Unit(value, UnitType.Point); }
    }

    public struct PointU
    {
        public PointU(Unit x, Unit y) { X = x; Y = y; }
        public Unit X { get; }
        public Unit Y { get; }
    }

    public struct SizeU
    {
        public SizeU(Unit width, Unit height) { Width = width; Height = height; }
        public Unit Width { get; }
        public Unit Height { get; }
    }

    public struct MarginsU
    {
        public MarginsU(Unit left, Unit right, Unit top, Unit bottom)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }

        public Unit Left { get; }
        public Unit Right { get; }
        public Unit Top { get; }
        public Unit Bottom { get; }
    }

    public enum HorizontalAlign { Left, Center, Right }
    public enum VerticalAlign { Top, Middle, Bottom }
    public enum BorderType { None, Solid, Dashed }

    /// <summary>A value per side (border colors, styles and widths; padding).</summary>
    public class Sides<T>
    {
        public T Top { get; set; }
        public T Bottom { get; set; }
        public T Left { get; set; }
        public T Right { get; set; }
    }

    public class Font
    {
        public string Name { get; set; }
        public Unit Size { get; set; }
        public bool Bold { get; set; }
    }

    public class Style
    {
        public System.Drawing.Color BackgroundColor { get; set; }
        public Font Font { get; } = new Font();
        public HorizontalAlign TextAlign { get; set; }
        public VerticalAlign VerticalAlign { get; set; }
        public Sides<System.Drawing.Color> BorderColor { get; } = new Sides<System.Drawing.Color>();
        public Sides<BorderType> BorderStyle { get; } = new Sides<BorderType>();
        public Sides<Unit> BorderWidth { get; } = new Sides<Unit>();
        public Sides<Unit> Padding { get; } = new Sides<Unit>();
    }

    public class PageSettings
    {
        public bool Landscape { get; set; }
        public MarginsU Margins { get; set; }
        public System.Drawing.Printing.PaperKind PaperKind { get; set; }
    }
}
