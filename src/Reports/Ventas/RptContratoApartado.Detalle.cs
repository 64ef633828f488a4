/*
 * Lays out a narrow Telerik report with one row per sale detail item, showing its description, its
 * net quantity (Cantidad minus Cancelados, so 5 ordered with 2 cancelled shows 3) and its amount.
 * A header labels the columns, and a footer totals quantity and amount using es-MX number
 * formatting.
 */
namespace Nyx.Reports.Ventas
{
    using Telerik.Reporting;
    using Telerik.Reporting.Drawing;

    /// <summary>
    /// Summary description for RptContratoApartadoDetalle.
    /// </summary>
    public class RptContratoApartadoDetalle : Telerik.Reporting.Report
    {
        private Telerik.Reporting.DetailSection detail;
        private Telerik.Reporting.TextBox textBox4;
        private Telerik.Reporting.TextBox textBox5;
        private Telerik.Reporting.TextBox textBox6;
        private Telerik.Reporting.ObjectDataSource dsDetalleVenta;
        private Telerik.Reporting.ReportHeaderSection reportHeaderSection1;
        private Telerik.Reporting.TextBox textBox1;
        private Telerik.Reporting.TextBox textBox2;
        private Telerik.Reporting.TextBox textBox3;
        private Telerik.Reporting.ReportFooterSection reportFooterSection1;
        private Telerik.Reporting.TextBox textBox7;
        private Telerik.Reporting.TextBox textBox8;
        private Telerik.Reporting.TextBox textBox9;

        public RptContratoApartadoDetalle()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Header, detail and footer boxes share the x offsets 0, 6.3 and 7.3 cm, so the columns
        /// line up, and 7.3 + 2.4 equals the 9.7 cm report width.
        /// </summary>
        private void InitializeComponent()
        {
            this.detail = new Telerik.Reporting.DetailSection();
            this.textBox4 = new Telerik.Reporting.TextBox();
            this.textBox5 = new Telerik.Reporting.TextBox();
            this.textBox6 = new Telerik.Reporting.TextBox();
            this.dsDetalleVenta = new Telerik.Reporting.ObjectDataSource();
            this.reportHeaderSection1 = new Telerik.Reporting.ReportHeaderSection();
            this.textBox1 = new Telerik.Reporting.TextBox();
            this.textBox2 = new Telerik.Reporting.TextBox();
            this.textBox3 = new Telerik.Reporting.TextBox();
            this.reportFooterSection1 = new Telerik.Reporting.ReportFooterSection();
            this.textBox7 = new Telerik.Reporting.TextBox();
            this.textBox8 = new Telerik.Reporting.TextBox();
            this.textBox9 = new Telerik.Reporting.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // detail
            // 
            this.detail.Height = Unit.Cm(0.4000000059604645D);
            this.detail.Items.AddRange(new ReportItemBase[] {
            this.textBox4,
            this.textBox5,
            this.textBox6});
            this.detail.Name = "detail";
            // 
            // textBox4
            // 
            this.textBox4.Location = new PointU(Unit.Cm(9.992122068069875E-05D), Unit.Cm(0.00010012308484874666D));
            this.textBox4.Name = "textBox4";
            this.textBox4.Size = new SizeU(Unit.Cm(6.299999713897705D), Unit.Cm(0.3998998701572418D));
            this.textBox4.Style.Font.Size = Unit.Point(7D);
            this.textBox4.Value = "= Fields.Descripcion";
            // 
            // textBox5
            // 
            this.textBox5.Format = "{0:N2}";
            this.textBox5.Location = new PointU(Unit.Cm(7.299999713897705D), Unit.Cm(0D));
            this.textBox5.Name = "textBox5";
            this.textBox5.Size = new SizeU(Unit.Cm(2.4000003337860107D), Unit.Cm(0.3998998701572418D));
            this.textBox5.Style.Font.Size = Unit.Point(7D);
            this.textBox5.Style.TextAlign = HorizontalAlign.Right;
            this.textBox5.Value = "= Fields.Importe";
            // 
            // textBox6
            // 
            this.textBox6.Format = "{0:N2}";
            this.textBox6.Location = new PointU(Unit.Cm(6.299999713897705D), Unit.Cm(0D));
            this.textBox6.Name = "textBox6";
            this.textBox6.Size = new SizeU(Unit.Cm(1.0000003576278687D), Unit.Cm(0.3998998701572418D));
            this.textBox6.Style.Font.Size = Unit.Point(7D);
            this.textBox6.Style.TextAlign = HorizontalAlign.Center;
            this.textBox6.Value = "= Fields.Cantidad - Fields.Cancelados";
            // 
            // dsDetalleVenta
            // 
            this.dsDetalleVenta.DataSource = "Nyx.Entities.DetalleVenta, Nyx.Entities.Ventas, Version=1.0.0.0, Culture=neutral, PublicKeyToken=b0cb1788cc848ae6";
            this.dsDetalleVenta.Name = "dsDetalleVenta";
            // 
            // reportHeaderSection1
            // 
            this.reportHeaderSection1.Height = Unit.Cm(0.6000000834465027D);
            this.reportHeaderSection1.Items.AddRange(new ReportItemBase[] {
            this.textBox1,
            this.textBox2,
            this.textBox3});
            this.reportHeaderSection1.Name = "reportHeaderSection1";
            // 
            // textBox1
            // 
            this.textBox1.Location = new PointU(Unit.Cm(7.299999713897705D), Unit.Cm(0D));
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new SizeU(Unit.Cm(2.4000003337860107D), Unit.Cm(0.4999999403953552D));
            this.textBox1.Style.BackgroundColor = System.Drawing.Color.FromArgb(240, 240, 240);
            this.textBox1.Style.BorderStyle.Bottom = BorderType.Dashed;
            this.textBox1.Style.BorderWidth.Bottom = Unit.Point(0.5D);
            this.textBox1.Style.Font.Size = Unit.Point(7D);
            this.textBox1.Style.TextAlign = HorizontalAlign.Center;
            this.textBox1.Style.VerticalAlign = VerticalAlign.Middle;
            this.textBox1.Value = "Importe";
            // 
            // textBox2
            // 
            this.textBox2.Location = new PointU(Unit.Cm(6.299999713897705D), Unit.Cm(0D));
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new SizeU(Unit.Cm(1.0000003576278687D), Unit.Cm(0.4999999403953552D));
            this.textBox2.Style.BackgroundColor = System.Drawing.Color.FromArgb(240, 240, 240);
            this.textBox2.Style.BorderStyle.Bottom = BorderType.Dashed;
            this.textBox2.Style.BorderWidth.Bottom = Unit.Point(0.5D);
            this.textBox2.Style.Font.Size = Unit.Point(7D);
            this.textBox2.Style.TextAlign = HorizontalAlign.Center;
            this.textBox2.Style.VerticalAlign = VerticalAlign.Middle;
            this.textBox2.Value = "Cant.";
            // 
            // textBox3
            // 
            this.textBox3.Location = new PointU(Unit.Cm(0D), Unit.Cm(0D));
            this.textBox3.Name = "textBox3";
            this.textBox3.Size = new SizeU(Unit.Cm(6.299999713897705D), Unit.Cm(0.4999999403953552D));
            this.textBox3.Style.BackgroundColor = System.Drawing.Color.FromArgb(240, 240, 240);
            this.textBox3.Style.BorderStyle.Bottom = BorderType.Dashed;
            this.textBox3.Style.BorderWidth.Bottom = Unit.Point(0.5D);
            this.textBox3.Style.Font.Size = Unit.Point(7D);
            this.textBox3.Style.TextAlign = HorizontalAlign.Center;
            this.textBox3.Style.VerticalAlign = VerticalAlign.Middle;
            this.textBox3.Value = "Descripción";
            // 
            // reportFooterSection1
            // 
            this.reportFooterSection1.Height = Unit.Cm(0.4999999403953552D);
            this.reportFooterSection1.Items.AddRange(new ReportItemBase[] {
            this.textBox7,
            this.textBox8,
            this.textBox9});
            this.reportFooterSection1.Name = "reportFooterSection1";
            this.reportFooterSection1.Style.BorderStyle.Top = BorderType.Dashed;
            this.reportFooterSection1.Style.BorderWidth.Top = Unit.Point(0.5D);
            // 
            // textBox7
            // 
            this.textBox7.Format = "{0:N2}";
            this.textBox7.Location = new PointU(Unit.Cm(7.300000190734863D), Unit.Cm(0.09999994933605194D));
            this.textBox7.Name = "textBox7";
            this.textBox7.Size = new SizeU(Unit.Cm(2.4000003337860107D), Unit.Cm(0.3998998701572418D));
            this.textBox7.Style.Font.Size = Unit.Point(7D);
            this.textBox7.Style.TextAlign = HorizontalAlign.Right;
            this.textBox7.Value = "= Sum(Fields.Importe)";
            // 
            // textBox8
            // 
            this.textBox8.Format = "{0:N2}";
            this.textBox8.Location = new PointU(Unit.Cm(6.29979944229126D), Unit.Cm(0.09999994933605194D));
            this.textBox8.Name = "textBox8";
            this.textBox8.Size = new SizeU(Unit.Cm(1.0000003576278687D), Unit.Cm(0.3998998701572418D));
            this.textBox8.Style.Font.Size = Unit.Point(7D);
            this.textBox8.Style.TextAlign = HorizontalAlign.Center;
            this.textBox8.Value = "= Sum(Fields.Cantidad - Fields.Cancelados)";
            // 
            // textBox9
            // 
            this.textBox9.Location = new PointU(Unit.Cm(0D), Unit.Cm(0.09999994933605194D));
            this.textBox9.Name = "textBox9";
            this.textBox9.Size = new SizeU(Unit.Cm(6.299999713897705D), Unit.Cm(0.3998998701572418D));
            this.textBox9.Style.Font.Bold = true;
            this.textBox9.Style.Font.Size = Unit.Point(7D);
            this.textBox9.Style.Padding.Right = Unit.Cm(0.5D);
            this.textBox9.Style.TextAlign = HorizontalAlign.Right;
            this.textBox9.Value = "Totales:";
            // 
            // RptContratoApartadoDetalle
            // 
            this.Culture = new System.Globalization.CultureInfo("es-MX");
            this.DataSource = this.dsDetalleVenta;
            this.Items.AddRange(new ReportItemBase[] {
            this.detail,
            this.reportHeaderSection1,
            this.reportFooterSection1});
            this.Name = "RptContratoApartadoDetalle";
            this.PageSettings.Landscape = false;
            this.PageSettings.Margins = new MarginsU(Unit.Mm(10D), Unit.Mm(10D), Unit.Mm(10D), Unit.Mm(25.399999618530273D));
            this.PageSettings.PaperKind = System.Drawing.Printing.PaperKind.Letter;
            this.Style.BackgroundColor = System.Drawing.Color.White;
            this.Style.Font.Name = "Segoe UI";
            this.Width = Unit.Cm(9.699999809265137D);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
    }
}
