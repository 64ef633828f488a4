/*
 * Payment subreport laid out in code. The report header holds a gray caption row, and the detail
 * section prints one 7-point row per payment, with each caption sharing its column's left edge.
 * The footer shows the count of Id and the sum of Importe. Formats N2 and d follow the es-MX
 * culture set on the report.
 */
using System.ComponentModel;
using Telerik.Reporting;
using Telerik.Reporting.Drawing;

namespace Nyx.Reports.Cobranza
{
  public class SubContrareciboPagos : Telerik.Reporting.Report
  {
    private Telerik.Reporting.DetailSection detail;
    private Telerik.Reporting.ReportHeaderSection reportHeaderSection1;
    private Telerik.Reporting.TextBox textBox1;
    private Telerik.Reporting.TextBox textBox2;
    private Telerik.Reporting.TextBox textBox4;
    private Telerik.Reporting.ReportFooterSection reportFooterSection1;
    private Telerik.Reporting.TextBox textBox13;
    private Telerik.Reporting.TextBox textBox14;
    private Telerik.Reporting.TextBox textBox21;
    private Telerik.Reporting.TextBox textBox24;
    /// <summary>
    /// Names the PagoEx type by its assembly-qualified name, so that type must expose every field
    /// the detail and footer expressions read.
    /// </summary>
    private Telerik.Reporting.ObjectDataSource dsCredito;
    private Telerik.Reporting.Panel panel1;
    private Telerik.Reporting.TextBox textBox25;
    private Telerik.Reporting.TextBox textBox35;
    private Telerik.Reporting.TextBox textBox5;
    private Telerik.Reporting.TextBox textBox3;
    private Telerik.Reporting.TextBox textBox9;
    private Telerik.Reporting.TextBox textBox10;
    private Telerik.Reporting.TextBox textBox6;
    private Telerik.Reporting.TextBox textBox7;
    private Telerik.Reporting.TextBox textBox8;

    public SubContrareciboPagos()
    {
      //
      // Required for telerik Reporting designer support
      //
      this.InitializeComponent();
    }

    private void InitializeComponent()
    {
      this.detail = new Telerik.Reporting.DetailSection();
      this.textBox13 = new Telerik.Reporting.TextBox();
      this.textBox14 = new Telerik.Reporting.TextBox();
      this.textBox21 = new Telerik.Reporting.TextBox();
      this.textBox24 = new Telerik.Reporting.TextBox();
      this.textBox3 = new Telerik.Reporting.TextBox();
      this.textBox9 = new Telerik.Reporting.TextBox();
      this.textBox10 = new Telerik.Reporting.TextBox();
      this.reportHeaderSection1 = new Telerik.Reporting.ReportHeaderSection();
      this.textBox1 = new Telerik.Reporting.TextBox();
      this.textBox2 = new Telerik.Reporting.TextBox();
      this.textBox4 = new Telerik.Reporting.TextBox();
      this.textBox5 = new Telerik.Reporting.TextBox();
      this.textBox6 = new Telerik.Reporting.TextBox();
      this.textBox7 = new Telerik.Reporting.TextBox();
      this.textBox8 = new Telerik.Reporting.TextBox();
      this.reportFooterSection1 = new Telerik.Reporting.ReportFooterSection();
      this.panel1 = new Telerik.Reporting.Panel();
      this.textBox25 = new Telerik.Reporting.TextBox();
      this.textBox35 = new Telerik.Reporting.TextBox();
      this.dsCredito = new Telerik.Reporting.ObjectDataSource();
      ((ISupportInitialize)(this)).BeginInit();
      // 
      // detail
      // 
      this.detail.Height = Unit.Cm(0.4000002145767212D);
      this.detail.Items.AddRange(new ReportItemBase[] {
            this.textBox13,
            this.textBox14,
            this.textBox21,
            this.textBox24,
            this.textBox3,
            this.textBox9,
            this.textBox10});
      this.detail.Name = "detail";
      // 
      // textBox13
      // 
      this.textBox13.Format = "{0:N2}";
      this.textBox13.Location = new PointU(Unit.Cm(17.700000762939453D), Unit.Cm(2.0186105587072234E-07D));
      this.textBox13.Name = "textBox13";
      this.textBox13.Size = new SizeU(Unit.Cm(1.7999991178512573D), Unit.Cm(0.299999862909317D));
      this.textBox13.Style.Font.Size = Unit.Point(7D);
      this.textBox13.Style.TextAlign = HorizontalAlign.Right;
      this.textBox13.Value = "= Fields.Importe";
      // 
      // textBox14
      // 
      this.textBox14.Format = "{0:d}";
      this.textBox14.Location = new PointU(Unit.Cm(16.299999237060547D), Unit.Cm(9.992122068069875E-05D));
      this.textBox14.Name = "textBox14";
      this.textBox14.Size = new SizeU(Unit.Cm(1.3998006582260132D), Unit.Cm(0.299999862909317D));
      this.textBox14.Style.Font.Size = Unit.Point(7D);
      this.textBox14.Style.TextAlign = HorizontalAlign.Center;
      this.textBox14.Value = "= Fields.Aplicado";
      // 
      // textBox21
      // 
      this.textBox21.Format = "";
      this.textBox21.Location = new PointU(Unit.Cm(4.800200462341309D), Unit.Cm(2.0186105587072234E-07D));
      this.textBox21.Name = "textBox21";
      this.textBox21.Size = new SizeU(Unit.Cm(3.2997992038726807D), Unit.Cm(0.299999862909317D));
      this.textBox21.Style.Font.Size = Unit.Point(7D);
      this.textBox21.Style.TextAlign = HorizontalAlign.Left;
      this.textBox21.Value = "= Fields.MetodoPago";
      // 
      // textBox24
      // 
      this.textBox24.Location = new PointU(Unit.Cm(1.9000000953674316D), Unit.Cm(2.0186105587072234E-07D));
      this.textBox24.Name = "textBox24";
      this.textBox24.Size = new SizeU(Unit.Cm(2.8999998569488525D), Unit.Cm(0.299999862909317D));
      this.textBox24.Style.Font.Size = Unit.Point(7D);
      this.textBox24.Style.TextAlign = HorizontalAlign.Left;
      this.textBox24.Value = "= Fields.Tipo.ToString()";
      // 
      // textBox3
      // 
      this.textBox3.Location = new PointU(Unit.Cm(0.0793749988079071D), Unit.Cm(2.0186105587072234E-07D));
      this.textBox3.Name = "textBox3";
      this.textBox3.Size = new SizeU(Unit.Cm(1.820425033569336D), Unit.Cm(0.299999862909317D));
      this.textBox3.Style.Font.Size = Unit.Point(7D);
      this.textBox3.Style.TextAlign = HorizontalAlign.Left;
      this.textBox3.Value = "= Fields.Id";
      // 
      // textBox9
      // 
      this.textBox9.Format = "";
      this.textBox9.Location = new PointU(Unit.Cm(8.100000381469727D), Unit.Cm(2.0186105587072234E-07D));
      this.textBox9.Name = "textBox9";
      this.textBox9.Size = new SizeU(Unit.Cm(4.199997901916504D), Unit.Cm(0.299999862909317D));
      this.textBox9.Style.Font.Size = Unit.Point(7D);
      this.textBox9.Style.TextAlign = HorizontalAlign.Left;
      this.textBox9.Value = "= Fields.Sucursal";
      // 
      // textBox10
      // 
      this.textBox10.Format = "";
      this.textBox10.Location = new PointU(Unit.Cm(12.300000190734863D), Unit.Cm(2.0186105587072234E-07D));
      this.textBox10.Name = "textBox10";
      this.textBox10.Size = new SizeU(Unit.Cm(3.999800205230713D), Unit.Cm(0.299999862909317D));
      this.textBox10.Style.Font.Size = Unit.Point(7D);
      this.textBox10.Style.TextAlign = HorizontalAlign.Left;
      this.textBox10.Value = "= Fields.NombreAplicado";
      // 
      // reportHeaderSection1
      // 
      this.reportHeaderSection1.Height = Unit.Cm(1.0999999046325684D);
      this.reportHeaderSection1.Items.AddRange(new ReportItemBase[] {
            this.textBox1,
            this.textBox2,
            this.textBox4,
            this.textBox5,
            this.textBox6,
            this.textBox7,
            this.textBox8});
      this.reportHeaderSection1.Name = "reportHeaderSection1";
      // 
      // textBox1
      // 
      this.textBox1.Location = new PointU(Unit.Cm(0D), Unit.Cm(9.992122068069875E-05D));
      this.textBox1.Name = "textBox1";
      this.textBox1.Size = new SizeU(Unit.Cm(1.8998000621795654D), Unit.Cm(1.0000001192092896D));
      this.textBox1.Style.BackgroundColor = System.Drawing.Color.FromArgb(240, 240, 240);
      this.textBox1.Style.BorderColor.Bottom = System.Drawing.Color.FromArgb(130, 130, 130);
      this.textBox1.Style.BorderStyle.Bottom = BorderType.Dashed;
      this.textBox1.Style.Font.Size = Unit.Point(8D);
      this.textBox1.Style.TextAlign = HorizontalAlign.Center;
      this.textBox1.Style.VerticalAlign = VerticalAlign.Middle;
      this.textBox1.Value = "Folio";
      // 
      // textBox2
      // 
      this.textBox2.Location = new PointU(Unit.Cm(17.69999885559082D), Unit.Cm(9.992122068069875E-05D));
      this.textBox2.Name = "textBox2";
      this.textBox2.Size = new SizeU(Unit.Cm(1.800000786781311D), Unit.Cm(1.0000001192092896D));
      this.textBox2.Style.BackgroundColor = System.Drawing.Color.FromArgb(240, 240, 240);
      this.textBox2.Style.BorderColor.Bottom = System.Drawing.Color.FromArgb(130, 130, 130);
      this.textBox2.Style.BorderStyle.Bottom = BorderType.Dashed;
      this.textBox2.Style.Font.Size = Unit.Point(8D);
      this.textBox2.Style.TextAlign = HorizontalAlign.Center;
      this.textBox2.Style.VerticalAlign = VerticalAlign.Middle;
      this.textBox2.Value = "Importe";
      // 
      // textBox4
      // 
      this.textBox4.Location = new PointU(Unit.Cm(16.299999237060547D), Unit.Cm(0D));
      this.textBox4.Name = "textBox4";
      this.textBox4.Size = new SizeU(Unit.Cm(1.3997998237609863D), Unit.Cm(1.0000001192092896D));
      this.textBox4.Style.BackgroundColor = System.Drawing.Color.FromArgb(240, 240, 240);
      this.textBox4.Style.BorderColor.Bottom = System.Drawing.Color.FromArgb(130, 130, 130);
      this.textBox4.Style.BorderStyle.Bottom = BorderType.Dashed;
      this.textBox4.Style.Font.Size = Unit.Point(8D);
      this.textBox4.Style.TextAlign = HorizontalAlign.Center;
      this.textBox4.Style.VerticalAlign = VerticalAlign.Middle;
      this.textBox4.Value = "Fecha de pago";
      // 
      // textBox5
      // 
      this.textBox5.Location = new PointU(Unit.Cm(1.9000000953674316D), Unit.Cm(0D));
      this.textBox5.Name = "textBox5";
      this.textBox5.Size = new SizeU(Unit.Cm(2.8999998569488525D), Unit.Cm(1.0000001192092896D));
      this.textBox5.Style.BackgroundColor = System.Drawing.Color.FromArgb(240, 240, 240);
      this.textBox5.Style.BorderColor.Bottom = System.Drawing.Color.FromArgb(130, 130, 130);
      this.textBox5.Style.BorderStyle.Bottom = BorderType.Dashed;
      this.textBox5.Style.Font.Size = Unit.Point(8D);
      this.textBox5.Style.TextAlign = HorizontalAlign.Center;
      this.textBox5.Style.VerticalAlign = VerticalAlign.Middle;
      this.textBox5.Value = "Tipo";
      // 
      // textBox6
      // 
      this.textBox6.Location = new PointU(Unit.Cm(4.800200462341309D), Unit.Cm(0D));
      this.textBox6.Name = "textBox6";
      this.textBox6.Size = new SizeU(Unit.Cm(3.299999475479126D), Unit.Cm(1.0000001192092896D));
      this.textBox6.Style.BackgroundColor = System.Drawing.Color.FromArgb(240, 240, 240);
      this.textBox6.Style.BorderColor.Bottom = System.Drawing.Color.FromArgb(130, 130, 130);
      this.textBox6.Style.BorderStyle.Bottom = BorderType.Dashed;
      this.textBox6.Style.Font.Size = Unit.Point(8D);
      this.textBox6.Style.TextAlign = HorizontalAlign.Center;
      this.textBox6.Style.VerticalAlign = VerticalAlign.Middle;
      this.textBox6.Value = "Método de pago";
      // 
      // textBox7
      // 
      this.textBox7.Location = new PointU(Unit.Cm(8.100000381469727D), Unit.Cm(0D));
      this.textBox7.Name = "textBox7";
      this.textBox7.Size = new SizeU(Unit.Cm(4.199997901916504D), Unit.Cm(1.0000001192092896D));
      this.textBox7.Style.BackgroundColor = System.Drawing.Color.FromArgb(240, 240, 240);
      this.textBox7.Style.BorderColor.Bottom = System.Drawing.Color.FromArgb(130, 130, 130);
      this.textBox7.Style.BorderStyle.Bottom = BorderType.Dashed;
      this.textBox7.Style.Font.Size = Unit.Point(8D);
      this.textBox7.Style.TextAlign = HorizontalAlign.Center;
      this.textBox7.Style.VerticalAlign = VerticalAlign.Middle;
      this.textBox7.Value = "Sucursal";
      // 
      // textBox8
      // 
      this.textBox8.Location = new PointU(Unit.Cm(12.300000190734863D), Unit.Cm(0D));
      this.textBox8.Name = "textBox8";
      this.textBox8.Size = new SizeU(Unit.Cm(3.999800205230713D), Unit.Cm(1.0000001192092896D));
      this.textBox8.Style.BackgroundColor = System.Drawing.Color.FromArgb(240, 240, 240);
      this.textBox8.Style.BorderColor.Bottom = System.Drawing.Color.FromArgb(130, 130, 130);
      this.textBox8.Style.BorderStyle.Bottom = BorderType.Dashed;
      this.textBox8.Style.Font.Size = Unit.Point(8D);
      this.textBox8.Style.TextAlign = HorizontalAlign.Center;
      this.textBox8.Style.VerticalAlign = VerticalAlign.Middle;
      this.textBox8.Value = "Aplicado por";
      // 
      // reportFooterSection1
      // 
      this.reportFooterSection1.Height = Unit.Cm(0.7000000476837158D);
      this.reportFooterSection1.Items.AddRange(new ReportItemBase[] {
            this.panel1});
      this.reportFooterSection1.Name = "reportFooterSection1";
      // 
      // panel1
      // 
      this.panel1.Items.AddRange(new ReportItemBase[] {
            this.textBox25,
            this.textBox35});
      this.panel1.Location = new PointU(Unit.Cm(0.00010012308484874666D), Unit.Cm(0.19999989867210388D));
      this.panel1.Name = "panel1";
      this.panel1.Size = new SizeU(Unit.Cm(19.49989891052246D), Unit.Cm(0.5000001788139343D));
      this.panel1.Style.BorderColor.Top = System.Drawing.Color.FromArgb(130, 130, 130);
      this.panel1.Style.BorderStyle.Top = BorderType.Dashed;
      // 
      // textBox25
      // 
      this.textBox25.Location = new PointU(Unit.Cm(1.8999000787734985D), Unit.Cm(0.09999994933605194D));
      this.textBox25.Name = "textBox25";
      this.textBox25.Size = new SizeU(Unit.Cm(2.8000001907348633D), Unit.Cm(0.299999862909317D));
      this.textBox25.Style.Font.Size = Unit.Point(7D);
      this.textBox25.Style.TextAlign = HorizontalAlign.Center;
      this.textBox25.Value = "= Count(Fields.Id)";
      // 
      // textBox35
      // 
      this.textBox35.Format = "{0:N2}";
      this.textBox35.Location = new PointU(Unit.Cm(17.699901580810547D), Unit.Cm(0.09999994933605194D));
      this.textBox35.Name = "textBox35";
      this.textBox35.Size = new SizeU(Unit.Cm(1.7999991178512573D), Unit.Cm(0.299999862909317D));
      this.textBox35.Style.Font.Size = Unit.Point(7D);
      this.textBox35.Style.TextAlign = HorizontalAlign.Right;
      this.textBox35.Value = "= Sum(Fields.Importe)";
      // 
      // dsCredito
      // 
      this.dsCredito.DataSource = "Nyx.Entities.PagoEx, Nyx.Entities.Caja, Version=1.0.0.0, Culture=neutral, PublicKeyToken=b0cb1788cc848ae6";
      this.dsCredito.Name = "dsCredito";
      // 
      // SubContrareciboPagos
      // 
      this.Culture = new System.Globalization.CultureInfo("es-MX");
      this.DataSource = this.dsCredito;
      this.Items.AddRange(new ReportItemBase[] {
            this.detail,
            this.reportHeaderSection1,
            this.reportFooterSection1});
      this.Name = "SubCRContrareciboCreditos";
      this.PageSettings.Landscape = false;
      this.PageSettings.Margins = new MarginsU(Unit.Mm(10D), Unit.Mm(10D), Unit.Mm(10D), Unit.Mm(10D));
      this.PageSettings.PaperKind = System.Drawing.Printing.PaperKind.Letter;
      this.Style.BackgroundColor = System.Drawing.Color.White;
      this.Style.Font.Name = "Segoe UI";
      this.Width = Unit.Cm(19.5D);
      ((ISupportInitialize)(this)).EndInit();
    }
  }
}
