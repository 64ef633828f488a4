/*
 * Turns stored business records (purchase orders, payment receipts, sales, warehouse movements,
 * credit files and the article catalogue) into PDF reports, Excel workbooks or CSV files for
 * download or email. Most actions follow the same two-step path: the HTTP action checks the
 * current passport and hands its id or model to BackgroundTask.Prepare together with the matching
 * ...Task method. That Task method later receives the same value back as task.Data, loads the
 * records through the BM and DA classes, fills a Telerik report or a spreadsheet, and writes it to
 * a file reserved by DownloadManager.CreateFile. It then returns that file's HASH through its out
 * parameter. The purchase-order actions do not queue a task: they build the PDF inside the request
 * and send it by email. The catalogue export writes one worksheet per generator method into a
 * shared package, and the article list built by GenerarArticulos is reused by
 * GenerarCaracteristicas.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Http;
using ApalachesFacturas.generacionfactura;
using Nyx.Configuration;
using Nyx.DataLibrary;
using Nyx.DataLibrary.Data;
using Nyx.Entities;
using Nyx.Models;
using Nyx.Properties;
using Nyx.Reports.Almacen;
using Nyx.Reports.Cobranza;
using Nyx.Reports.Compras;
using Nyx.Reports.CreditoReal;
using Nyx.Reports.Ventas;
using Telerik.Reporting;
using Telnotra;
using Telnotra.Configuration;
using Telnotra.Controllers.API;
using Telnotra.Exceptions;
using Telnotra.Helpers;
using Telnotra.Log;
using Telnotra.Mail;
using Telnotra.Reports;
using Telnotra.Security;
using InstanceReportSource = Telerik.Reporting.InstanceReportSource;

namespace Nyx.Controllers.API
{
    /// <summary>
    /// The TelnotraAuthorizeAPI attribute sits on the class, so it applies to every action below.
    /// The actions still make their own passport check on top of it.
    /// </summary>
    [TelnotraAuthorizeAPI]
    public class ReportesController: BaseReportsController
    {
#region Transacciones

#region Compras

        /// <summary>
        /// Builds the purchase-order PDF entirely in memory and sends it through a MailManager
        /// template to the addresses in opciones.Emails. The action returns whatever msg.Send()
        /// reports.
        /// </summary>
        [HttpPost, ActionName("EnviarOrdenCompraOld")]
        public bool EnviarOrdenCompraOld(EnvioOrdenCompraModel opciones)
        {
            // ProcesarOrdenCompra comes from the MVC ReportesController of the same name, and a
            // null result is treated as an unknown order id.
            var report = Nyx.Controllers.ReportesController.ProcesarOrdenCompra(opciones.IdOrdenCompra);
            if (report == null)
                throw new TelnotraException(Resources.OrdenCompraNoLocalizada);
            var rptCuenta = new RptOrdenCompra();
            rptCuenta.DataSource = report;

            // Report parameters are looked up by name, so each of these names has to exist in the
            // RptOrdenCompra definition.
            rptCuenta.ReportParameters["Empresa"].Value = Globals.NombreEmpresa;
            rptCuenta.ReportParameters["Direccion"].Value = Globals.DireccionEmpresa;
            rptCuenta.ReportParameters["Telefonos"].Value = Globals.TelefonosEmpresa;

            var theReportProcessor = new Telerik.Reporting.Processing.ReportProcessor();
            var instanceReportSource = new InstanceReportSource();
            instanceReportSource.ReportDocument = rptCuenta;
            // RenderReport is called with null device info, and the rendered PDF comes back as a
            // byte array in result.DocumentBytes.
            var result = theReportProcessor.RenderReport("PDF", instanceReportSource, null);
            var p = new MailParams();
            // The mail template's {CONTACTO} placeholder is replaced with the contact name sent by
            // the client.
            p.Add("{CONTACTO}", opciones.Contacto);
            // The attachment reads from this stream, so Send has to run inside the using block,
            // before the stream is disposed.
            using (var stream = new MemoryStream(result.DocumentBytes))
            {
                var msg = MailManager.Prepare("envioOrdenCompra","Orden de compra",opciones.Emails,p);
                msg.AttachFile(stream,
                    String.Format("DRATELIX_OrdenCompra_{0}.pdf", opciones.IdOrdenCompra), "application/pdf");
                return msg.Send();
            }
        }

        /// <summary>
        /// Sets up the same purchase-order report, saves it as a PDF download file, then mails one
        /// message per address through clscfd.MandarCorreoOrdenCompra. The file's HASH is passed
        /// along to identify the attachment.
        /// </summary>
        [HttpPost, ActionName("EnviarOrdenCompra")]
        public bool EnviarOrdenCompra(EnvioOrdenCompraModel opciones)
        {
            var report = Nyx.Controllers.ReportesController.ProcesarOrdenCompra(opciones.IdOrdenCompra);
            if (report == null)
                throw new TelnotraException(Resources.OrdenCompraNoLocalizada);
            var rptCuenta = new RptOrdenCompra();
            rptCuenta.DataSource = report;

            rptCuenta.ReportParameters["Empresa"].Value = Globals.NombreEmpresa;
            rptCuenta.ReportParameters["Direccion"].Value = Globals.DireccionEmpresa;
            rptCuenta.ReportParameters["Telefonos"].Value = Globals.TelefonosEmpresa;

            var theReportProcessor = new Telerik.Reporting.Processing.ReportProcessor();
            var instanceReportSource = new InstanceReportSource();
            instanceReportSource.ReportDocument = rptCuenta;
            var result = theReportProcessor.RenderReport("PDF", instanceReportSource, null);
            var f = DownloadManager.CreateFile();
            // GuardarComoPDFCompras writes the report into the file reserved by CreateFile; the
            // mail helper below works from that saved file, identified by its HASH.
            Nyx.Controllers.ReportesController.GuardarComoPDFCompras(rptCuenta, f);
            var nombreArchivo = f.HASH;
            var emails = opciones.Emails;
            // A trailing separator in the email string leaves an empty last piece after Split; the
            // empty-string check below skips such pieces.
            var mails = emails.Split(MailManager._emailSeparator);
            foreach (var item in mails)
            {
                if (item != "")
                {
                    // The sender address and the login user both come from the
                    // "Nyx.Correo.Ordenes" key, and the password comes from
                    // "Nyx.Correo.Ordenes.Password". Only the recipient changes on each pass of
                    // the loop.
                    ApalachesFacturas.generacionfactura.clscfd.MandarCorreoOrdenCompra(
                                                                           ConfigHelper.GetString("Nyx.Correo.Ordenes"), item,
                                                                           "smtp.gmail.com",
                                                                           ConfigHelper.GetString("Nyx.Correo.Ordenes"), ConfigHelper.GetString("Nyx.Correo.Ordenes.Password"),
                                                                           nombreArchivo);
                }
            }
            // The helper's return value is not read, so the action returns true once every
            // non-empty address has been passed to it.
            return true;
        }
        #endregion

#region Polizas

        /// <summary>
        /// Queues the policy report only when a valid passport exists. It returns Prepare's string
        /// for the queued task, or null when there is no valid session.
        /// </summary>
        [HttpGet, ActionName("GenerarPolizaSeguro")]
        public string GenerarPolizaSeguro(uint idPoliza)
        {
            var passport = TelnotraMembershipManager.GetCurrentPassport();
            if (passport != null && passport.IsValid)
                return BackgroundTask.Prepare(idPoliza, GenerarPolizaSeguroTask);
            return null;
        }

        /// <summary>
        /// task.Data holds the boxed uint that GenerarPolizaSeguro passed to Prepare, so the
        /// unboxing cast has to match that type exactly.
        /// </summary>
        public void GenerarPolizaSeguroTask(TaskDetail task, out string fileID)
        {
            // Obtener Id de la póliza
            uint id = (uint) task.Data;

            // Obtener Poliza
            var poliza = BMCajas.ObtenerPolizaSeguro(id);
            
            // Generar reporte
            var report = new RptPolizaCredito();
            report.DataSource = poliza;

            // CreateFile reserves the output file, GuardarComoPDF fills it, and its HASH goes back
            // to the task runner through fileID.
            var f = DownloadManager.CreateFile();
            Nyx.Controllers.ReportesController.GuardarComoPDF(report, f);
            fileID = f.HASH;
        }

#endregion

#region Venta

        /// <summary>
        /// Same passport check and queueing pattern as the policy report, keyed by the sale id.
        /// </summary>
        [HttpGet, ActionName("GenerarContratoCredito")]
        public string GenerarContratoCredito(uint idVenta)
        {
            var passport = TelnotraMembershipManager.GetCurrentPassport();
            if (passport != null && passport.IsValid)
                return BackgroundTask.Prepare(idVenta, GenerarContratoCreditoTask);
            return null;
        }

        /// <summary>
        /// Assembles an InfoContratoCredito around the sale: its credit policy, period, term,
        /// branch, payments, and the largest invoice issued for it. It then renders the object as a
        /// PDF.
        /// </summary>
        public void GenerarContratoCreditoTask(TaskDetail task, out string fileID)
        {
            // Obtener IdVenta de los datos de la tarea
            uint id = (uint) task.Data;

            // Obtener la venta
            var venta = BMVentas.ObtenerVenta(id);

            // Construir el objecto de impresión
            var contrato = new InfoContratoCredito()
            {
                Venta = venta
            };
            // When the sale is not found, the contract carries only a null Venta and the report is
            // still rendered from that object.
            if (venta != null)
            {
                contrato.Politica = BMPoliticas.ObtenerPoliticaCredito(venta.IdPolitica);
                // Period and term ids are read from the policy, so the policy lookup has to happen
                // before these two calls.
                contrato.Periodo = BMPoliticas.ObtenerPeriodo(contrato.Politica.IdPeriodo);
                contrato.Plazo = BMPoliticas.ObtenerPlazo(contrato.Politica.IdPlazo);
                contrato.Sucursal = BMSucursales.ObtenerSucursal(venta.IdSucursal);
                contrato.Pagos = BMCajas.ObtenerPagosPorVenta(id);
                
                // A partir de los pagos obtener la factura
                Comprobantes comprobantes = BMCajas.ObtenerComprobantes(TipoComprobante.Factura, 0, id, 0, 0, "0", 0, DateTime.MinValue, DateTime.MinValue, OrigenComprobante.Ninguno, StatusComprobante.Ninguno, 0, 0);
                // Keeps the invoice with the highest Importe, using a strict comparison from zero.
                // Invoices of 500, 1200 and 1200 keep the first 1200, and if every Importe is 0 or
                // less, Factura stays unset.
                decimal importe = 0;
                foreach (var item in comprobantes)
                {
                    if (item.Importe > importe)
                    {
                        importe = item.Importe;
                        contrato.Factura = item;
                    }
                }
            }

            // Generar el reporte
            var report = new RptContratoCredito();
            report.DataSource = contrato;
            var f = DownloadManager.CreateFile();
            Nyx.Controllers.ReportesController.GuardarComoPDF(report, f);
            fileID = f.HASH;
        }

        /// <summary>
        /// Queues the payment-receipt (contrarecibo) PDF for the given id when a valid passport
        /// exists.
        /// </summary>
        [HttpGet, ActionName("GenerarContrarecibo")]
        public string GenerarContrarecibo(uint id)
        {
            var passport = TelnotraMembershipManager.GetCurrentPassport();
            if (passport != null && passport.IsValid)
                return BackgroundTask.Prepare(id, GenerarContrareciboTask);
            return null;
        }

        /// <summary>
        /// The receipt header feeds the main report and its payments feed the srptPagos subreport.
        /// An unknown id stops the task with a TelnotraException before any file is created.
        /// </summary>
        public void GenerarContrareciboTask(TaskDetail task, out string fileID)
        {
            // Obtener Contrarecibo
            uint id = (uint) task.Data;
            var contrarecibo = BMCajas.ObtenerContrarecibo(id);
            if (contrarecibo == null)
                throw new TelnotraException(Resources.ContrareciboNoLocalizado);
            var pagos = BMCajas.ObtenerPagosPorContrarecibo(id);
            // Generar reporte
            var report = new ContrareciboPagos();
            report.DataSource = contrarecibo;

            // The subreport needs its own DataSource; setting the main report's source does not
            // fill it.
            report.srptPagos.DataSource = pagos;

            // "Elaboro" names the employee who created the receipt, while the session user fills
            // "Usuario" inside AgregarParametrosGenericos.
            var u = BMPersonal.ObtenerEmpleado(contrarecibo.CreadoPor);
            report.ReportParameters["Elaboro"].Value = u.Nombre;

            
            // Passing true also fills the company name, address, phones and application name
            // parameters.
            AgregarParametrosGenericos(report, true);

            var f = DownloadManager.CreateFile();
            Nyx.Controllers.ReportesController.GuardarComoPDF(report, f);
            fileID = f.HASH;
        }

        /// <summary>
        /// Queues the layaway-completion document for a sale when a valid passport exists.
        /// </summary>
        [HttpGet, ActionName("GenerarFinalizacionApartado")]
        public string GenerarFinalizacionApartado(uint idVenta)
        {
            var passport = TelnotraMembershipManager.GetCurrentPassport();
            if (passport != null && passport.IsValid)
                return BackgroundTask.Prepare(idVenta, GenerarFinalizacionApartadoTask);
            return null;
        }

        /// <summary>
        /// Builds the completion letter from the sale, its client and the amount already paid. The
        /// session employee signs the letter and also fills the generic parameters.
        /// </summary>
        public void GenerarFinalizacionApartadoTask(TaskDetail task, out string fileID)
        {
            // Obtener IdVenta de los datos de la tarea
            uint id = (uint)task.Data;

            // Obtener la venta
            var venta = BMVentas.ObtenerVenta(id);
            // venta.IdCliente is read directly, so this path expects the sale to exist.
            var cliente = BMCommon.ObtenerCliente(venta.IdCliente);
            var pagos = BMCajas.ObtenerPagosPorVenta(id);
            var e = BMPersonal.ObtenerEmpleadoEnSesion();

            // Adds up only applied payments made in cash or by payroll discount. Applied cash of
            // 300, applied payroll of 200 and a pending cash payment of 100 give 500.
            decimal pagadoAntesDelApartado = 0;
            foreach (var item in pagos)
            {
                if ((item.Status == StatusPago.Aplicado) && (item.Tipo == TipoPago.Efectivo || item.Tipo == TipoPago.DescuentoNomina)) pagadoAntesDelApartado += item.Importe;
            }

            var report = new FinalizarApartado();
            report.DataSource = venta;
            report.ReportParameters["Cliente"].Value = cliente.RazonSocial;
            // "N2" formats with the thread's current culture, and ToWords spells the same amount
            // out for the "ImporteLetras" parameter.
            report.ReportParameters["Importe"].Value = venta.Importe.ToString("N2");
            report.ReportParameters["ImporteLetras"].Value = venta.Importe.ToWords();
            report.ReportParameters["Abono"].Value = pagadoAntesDelApartado.ToString("N2");
            report.ReportParameters["AbonoLetras"].Value = pagadoAntesDelApartado.ToWords();
            // The employee name is trimmed before it is printed as the person who prepared the
            // document.
            report.ReportParameters["Elaboro"].Value = e.Nombre.Trim();

            // Passing e makes the generic parameters use this same employee instead of looking up
            // the session employee a second time.
            AgregarParametrosGenericos(report, true, e);

            var f = DownloadManager.CreateFile();
            Nyx.Controllers.ReportesController.GuardarComoPDF(report, f);
            fileID = f.HASH;
        }

        /// <summary>
        /// Queues the Logra collection spreadsheet for a payment receipt when a valid passport
        /// exists.
        /// </summary>
        [HttpGet, ActionName("GenerarArchivoLogra")]
        public string GenerarArchivoLogra(uint id)
        {
            var passport = TelnotraMembershipManager.GetCurrentPassport();
            if (passport != null && passport.IsValid)
                return BackgroundTask.Prepare(id, GenerarArchivoLograTask);
            return null;
        }

        /// <summary>
        /// Loads the receipt and its payments, fails on an unknown id, and leaves the layout work
        /// to GenerarArchivoLogra_Excel.
        /// </summary>
        public void GenerarArchivoLograTask(TaskDetail task, out string fileID)
        {
            // Obtener Contrarecibo
            uint id = (uint)task.Data;
            var contrarecibo = BMCajas.ObtenerContrarecibo(id);
            if (contrarecibo == null)
                throw new TelnotraException(Resources.ContrareciboNoLocalizado);
            var pagos = BMCajas.ObtenerPagosPorContrarecibo(id);

            GenerarArchivoLogra_Excel(contrarecibo, pagos, out fileID);
        }

        /// <summary>
        /// Layout: row 1 holds a title merged across columns 1 to 7, row 2 is blank, row 3 has the
        /// seven headers, and data starts at row 4 with one row per payment.
        /// </summary>
        public void GenerarArchivoLogra_Excel(Contrarecibo contrarecibo, PagosEx pagos, out string fileID)
        {
            var f = DownloadManager.CreateFile(FileType.EXCEL);
            using (var p = new OfficeOpenXml.ExcelPackage())
            {
                p.Workbook.Properties.Author = $"{MVCGlobals.NombreProyecto} ® Telnotra Software";
                p.Workbook.Properties.Title = "Gestión de Cobranza";
                var e = p.Workbook.Worksheets.Add("Cobranza");
                e.Name = "Cobranza";

                int row = 1, col = 1;
                // The merge spans the same seven columns as the header row below.
                e.Cells[row, 1, row, 7].Value = "FINANCIERA LOGRA NEGOCIOS";
                e.Cells[row, 1, row, 7].Merge = true;
                row++;
                row++;
                e.Cells[row, col++].Value = "Folio";
                e.Cells[row, col++].Value = "Fecha de Cobro";
                e.Cells[row, col++].Value = "Fecha Llegada";
                e.Cells[row, col++].Value = "Sucursal UH";
                e.Cells[row, col++].Value = "Referencia del crédito";
                e.Cells[row, col++].Value = "Monto";
                e.Cells[row, col++].Value = "Fecha Envío";
                row++;
                // frow remembers the first data row so the number formats after the loop can cover
                // all data rows.
                int frow = row;
                foreach (var pago in pagos)
                {
                    col = 1;
                    e.Cells[row, col++].Value = pago.Id;
                    e.Cells[row, col++].Value = pago.FechaPago;
                    e.Cells[row, col++].Value = String.Empty; // Fecha Llegada
                    e.Cells[row, col++].Value = pago.Sucursal;
                    // The credit reference is looked up one payment at a time by sale id, and a
                    // sale without a record leaves the cell empty.
                    var cr = DACreditoRealClientes.ObtenerPorVenta(pago.IdVenta, null);
                    e.Cells[row, col++].Value = cr == null ? String.Empty : cr.Solicitud;
                    e.Cells[row, col++].Value = pago.Importe;
                    e.Cells[row, col++].Value = String.Empty; // Fecha Envío
                    row++;
                }
                // After the loop, row points one past the last payment, so these ranges also reach
                // one empty row. With 3 payments, data sits in rows 4 to 6 and the formats cover
                // rows 4 to 7.
                e.Cells[frow, 2, row, 2].Style.Numberformat.Format = "dd/MM/yyyy";
                e.Cells[frow, 6, row, 6].Style.Numberformat.Format = "#,##0.00";

                // Only columns 2 to 6 are auto-fitted; Folio and Fecha Envío keep their default
                // width.
                e.Column(2).AutoFit();
                e.Column(3).AutoFit();
                e.Column(4).AutoFit();
                e.Column(5).AutoFit();
                e.Column(6).AutoFit();

                // The workbook is saved to the path reserved by CreateFile before the package is
                // disposed at the end of the using block.
                var excelFile = new FileInfo(f.Filepath);
                p.SaveAs(excelFile);
            }
            fileID = f.HASH;
        }

        /// <summary>
        /// Queues the Logra installments file for a payment receipt when a valid passport exists.
        /// </summary>
        [HttpGet, ActionName("GenerarArchivoLograParcialidades")]
        public string GenerarArchivoLograParcialidades(uint id)
        {
            var passport = TelnotraMembershipManager.GetCurrentPassport();
            if (passport != null && passport.IsValid)
                return BackgroundTask.Prepare(id, GenerarArchivoLograParcialidadesTask);
            return null;
        }

        /// <summary>
        /// Filters the receipt's payments down to applied ones that are linked to a credit payment
        /// with a voucher id of 1 or more and not cancelled. It then merges payments that share the
        /// same credit payment into one line.
        /// </summary>
        public void GenerarArchivoLograParcialidadesTask(TaskDetail task, out string fileID)
        {
            // Obtener Contrarecibo
            uint id = (uint)task.Data;
            var contrarecibo = BMCajas.ObtenerContrarecibo(id);
            if (contrarecibo == null)
                throw new TelnotraException(Resources.ContrareciboNoLocalizado);
            var pagos = BMCajas.ObtenerPagosPorContrarecibo(id);
            
            var todos = new PagosCreditos();
            var encontrados = new Dictionary<uint, PagoCredito>();
            foreach (var p in pagos)
            {
                if (p.Status != StatusPago.Aplicado) continue; // Validar que estén aplicados
                var pc = DAPagos.ObtenerCreditoPorCobranza(p.Id, null);
                if (pc == null) continue; // Si no es de un crédito saltar
                uint idComp = pc.IdComprobante; // Validar que tenga un comprobante, de lo contrario saltar
                if (idComp < 1) continue;
                // Validar que no esté cancelado
                if (pc.Status == StatusPagoCredito.Cancelado) continue;
                var key = pc.Id;
                // If payment 10 (200) and payment 11 (150) both map to credit payment 7, one line
                // results: FolioPago 10, Monto 350, and FechaPago taken from payment 10.
                if (encontrados.ContainsKey(key)) encontrados[key].Monto += p.Importe;
                else
                {
                    pc.FolioPago = p.Id;
                    pc.Monto = p.Importe;
                    pc.FechaPago = p.FechaPago;
                    // The voucher is loaded only when the credit record does not already carry it.
                    // The CSV writer reads its Serie and Folio, so it must be present by this
                    // point.
                    if (pc.Comprobante == null) pc.Comprobante = BMCajas.ObtenerComprobante(idComp);
                    encontrados.Add(key, pc);
                    todos.Add(pc);
                }
            }
            GenerarArchivoLograParcialidades_Excel(contrarecibo, todos, out fileID);
        }

        /// <summary>
        /// Writes a comma-separated text file, not a workbook. The file name comes from the
        /// receipt's date as yyyyMMdd and its id, in the form cr_&lt;yyyyMMdd&gt;_15.csv for
        /// receipt 15.
        /// </summary>
        public void GenerarArchivoLograParcialidades_Excel(Contrarecibo contrarecibo, PagosCreditos pagos, out string fileID)
        {
            var f = DownloadManager.CreateFile(FileType.CSV, String.Format("cr_{0:yyyyMMdd}_{1}.csv",contrarecibo.Fecha,contrarecibo.Id));

            // Formatting uses es-MX: F2 uses that culture's decimal separator, and the "/" in the
            // dd/MM/yyyy patterns becomes its date separator.
            var ci = new System.Globalization.CultureInfo("es-MX");

            using (var w = File.CreateText(f.Filepath))
            {
                // Fields are joined with a comma followed by a space, and that pattern is the same
                // in the header and in every data line.
                w.WriteLine("id, folioParcial, Serie, FolioFactura, fechaCobro, vencimiento, RefCredito, monto, Parcialidad, TipoPago");
                foreach (var item in pagos)
                {
                    // The last column reads CANCELACION for a cancelled status or a Cancelacion
                    // credit type, and otherwise TipoPagoCreditoHelper's text. Rows coming from
                    // the task above are never in cancelled status, so only the type can select
                    // CANCELACION there.
                    w.WriteLine(String.Format(ci,"{0}, {1}, {2}, {3}, {4:dd/MM/yyyy}, {5:dd/MM/yyyy}, {6}, {7:F2}, {8:F2}, {9}",
                                              item.Referencia,
                                              item.FolioPago,
                                              item.Comprobante.Serie,
                                              item.Comprobante.Folio,
                                              item.FechaPago,
                                              item.FechaVencimiento,
                                              item.ReferenciaCredito,
                                              item.Monto,
                                              item.Parcialidad,
                                              ((item.Status == StatusPagoCredito.Cancelado) || (item.TipoCredito == TipoPagoCredito.Cancelacion) ? "CANCELACION" : TipoPagoCreditoHelper.ToString(item.TipoCredito))
                                              ));
                }
            }
            
            fileID = f.HASH;
        }

    /// <summary>
    /// Queues the layaway contract PDF for a sale when a valid passport exists.
    /// </summary>
    [HttpGet, ActionName("GenerarContratoApartado")]
        public string GenerarContratoApartado(uint idVenta)
        {
            var passport = TelnotraMembershipManager.GetCurrentPassport();
            if (passport != null && passport.IsValid)
                return BackgroundTask.Prepare(idVenta, GenerarContratoApartadoTask);
            return null;
        }

        /// <summary>
        /// The sale feeds the main report and its Detalle lines feed the rptDetalle subreport. The
        /// client's name goes into a parameter.
        /// </summary>
        public void GenerarContratoApartadoTask(TaskDetail task, out string fileID)
        {
            // Obtener IdVenta de los datos de la tarea
            uint id = (uint)task.Data;

            var venta = BMVentas.ObtenerVenta(id);
            var rpt = new RptContratoApartado();
            rpt.DataSource = venta;
            // The detail lines are assigned to the subreport's own Report object, not to the main
            // report.
            rpt.rptDetalle.Report.DataSource = venta.Detalle;
            rpt.ReportParameters["Cliente"].Value = venta.NombreCliente; 

            var f = DownloadManager.CreateFile();
            Nyx.Controllers.ReportesController.GuardarComoPDF(rpt, f);
            fileID = f.HASH;
        }

#endregion
#region Almacenes

        /// <summary>
        /// Queues the warehouse movements report. The ids may come bound as an array or as a single
        /// "ids" request parameter, and the parameter wins when it is present.
        /// </summary>
        [HttpGet, ActionName("GenerarEntradasAlmacen")]
        public string GenerarEntradasAlmacen(uint[] ids, bool aplicados)
        {
            var passport = TelnotraMembershipManager.GetCurrentPassport();
            if (passport != null && passport.IsValid)
            {
                // The ids may also come as one "ids" parameter listing them.
                if (System.Web.HttpContext.Current.Request.Params["ids"] != null)
                    ids = System.Web.HttpContext.Current.Request.Params["ids"].FromStringToUIntArray();
                // The task reads this array by position: index 0 must stay the ids and index 1 the
                // aplicados flag.
                return BackgroundTask.Prepare(new object[] {ids, aplicados}, GenerarEntradasAlmacenTask);
            }
            return null;
        }

        /// <summary>
        /// Unpacks the ids and flag, loads movement headers and details, and renders them. With
        /// null ids both sources stay null and an empty report is still produced.
        /// </summary>
        public void GenerarEntradasAlmacenTask(TaskDetail task, out string fileID)
        {
            // Obtener traspaso de los datos de la tarea
            var p = task.Data as object[];
            var ids = p[0] as uint[];
            var aplicados = (bool) p[1];

            // Obtener los datos
            MovimientosFisicosInfo info = null;
            ExistenciasFisicas detalles = null;
            if (ids != null)
                Controllers.ReportesController.ProcesarMovimientosAlmacen(ids, out info, out detalles);

            // Generar reporte
            var report = new RptMovtoAlmacen();
            report.DataSource = info;
            report.subRptDetalle.DataSource = detalles;
            var u = BMPersonal.ObtenerEmpleadoEnSesion();
            // "Entradas" is true only when the first detail line is an Entrada, and it is false
            // for a null or empty list. "Historial" is the inverse of aplicados.
            report.ReportParameters["Entradas"].Value = detalles != null && detalles.Count > 0 && detalles[0].Movimiento == TipoMovimiento.Entrada;
            report.ReportParameters["Historial"].Value = !aplicados;
            AgregarParametrosGenericos(report);
            var f = DownloadManager.CreateFile();
            Nyx.Controllers.ReportesController.GuardarComoPDF(report, f);
            // Pasar el ID del archivo
            fileID = f.HASH;
        }

#endregion

#region Credito Real

        /// <summary>
        /// Queues the CR receipt PDF for the given id when a valid passport exists.
        /// </summary>
        [HttpGet, ActionName("GenerarCRContrarecibo")]
        public string GenerarCRContrarecibo(uint id)
        {
            var passport = TelnotraMembershipManager.GetCurrentPassport();
            if (passport != null && passport.IsValid)
                return BackgroundTask.Prepare(id, GenerarCRContrareciboTask);
            return null;
        }

        /// <summary>
        /// Loads the CR receipt, failing on an unknown id, then prints its credits in the
        /// subCreditos subreport. The receipt's creator is shown as the person who prepared it.
        /// </summary>
        public void GenerarCRContrareciboTask(TaskDetail task, out string fileID)
        {
            // Obtener Contrarecibo
            uint id = (uint)task.Data;
            var contrarecibo = BMCreditoReal.ObtenerContrarecibo(id);
            if (contrarecibo == null)
                throw new TelnotraException(Resources.ContrareciboNoLocalizado);

            // Generar reporte
            var report = new CRContrarecibo();
            report.DataSource = contrarecibo;
            // The credit list is bound to the subreport separately from the header object.
            report.subCreditos.DataSource = contrarecibo.Creditos;

            var u = BMPersonal.ObtenerEmpleado(contrarecibo.CreadoPor);
            report.ReportParameters["Elaboro"].Value = u.Nombre;
            
            AgregarParametrosGenericos(report, true);

            var f = DownloadManager.CreateFile();
            Nyx.Controllers.ReportesController.GuardarComoPDF(report, f);
            fileID = f.HASH;
        }

        /// <summary>
        /// Takes the rejection details in the request body and queues the model itself as the task
        /// data.
        /// </summary>
        [HttpPost, ActionName("GenerarCRRechazo")]
        public string GenerarCRRechazo(CreditoRealRechazoModel opciones)
        {
            var passport = TelnotraMembershipManager.GetCurrentPassport();
            if (passport != null && passport.IsValid)
                return BackgroundTask.Prepare(opciones, GenerarCRRechazoTask);
            return null;
        }

        /// <summary>
        /// The model is read back with "as", so the task depends on Prepare receiving a
        /// CreditoRealRechazoModel. The credits are looked up from its Ids list.
        /// </summary>
        public void GenerarCRRechazoTask(TaskDetail task, out string fileID)
        {
            // Obtener datos
            var opciones = task.Data as CreditoRealRechazoModel;
            // Buscar los créditos
            var creditos = BMCreditoReal.ObtenerCreditos(opciones.Ids);

            // Generar reporte
            var report = new CRRechazo();
            report.subCreditos.DataSource = creditos;

            // The preparer is the user stored on the task's principal, meaning the one who queued
            // the job rather than any request context at run time.
            var u = BMPersonal.ObtenerEmpleado(task.Principal.Passport.UserId);
            report.ReportParameters["Elaboro"].Value = u.Nombre;
            // The rejection date and reason come straight from the submitted model.
            report.ReportParameters["Fecha"].Value = opciones.Fecha;
            report.ReportParameters["Motivo"].Value = opciones.Observaciones;
            
            AgregarParametrosGenericos(report, true);

            var f = DownloadManager.CreateFile();
            Nyx.Controllers.ReportesController.GuardarComoPDF(report, f);
            fileID = f.HASH;
        }

        /// <summary>
        /// Queues the CR reception report for an assignment (cesion) id when a valid passport
        /// exists.
        /// </summary>
        [HttpGet, ActionName("GenerarCRRecepcion")]
        public string GenerarCRRecepcion(uint id)
        {
            var passport = TelnotraMembershipManager.GetCurrentPassport();
            if (passport != null && passport.IsValid)
                return BackgroundTask.Prepare(id, GenerarCRRecepcionTask);
            return null;
        }

        /// <summary>
        /// Loads the assignment and its detail lines, fails on an unknown id, and prints the lines
        /// with their count and the assignment's creator.
        /// </summary>
        public void GenerarCRRecepcionTask(TaskDetail task, out string fileID)
        {
            // Obtener Cesion
            uint id = (uint)task.Data;
            var cesion = BMCreditoReal.ObtenerCesion(id, true);
            if (cesion == null)
                throw new TelnotraException(Resources.CRCesionNoLocalizada);

            // Generar reporte
            var report = new CRRecepcion();
            report.DataSource = cesion;
            report.subDetalles.DataSource = cesion.Detalles;

            var u = BMPersonal.ObtenerEmpleado(cesion.CreadoPor);
            report.ReportParameters["Elaboro"].Value = u.Nombre;
            // NumDoctos is the count of the assignment's detail lines, the same list bound to
            // subDetalles above.
            report.ReportParameters["NumDoctos"].Value = cesion.Detalles.Count;
            
            AgregarParametrosGenericos(report, true);

            var f = DownloadManager.CreateFile();
            Nyx.Controllers.ReportesController.GuardarComoPDF(report, f);
            fileID = f.HASH;
        }

        /// <summary>
        /// Queues the CR archive report for an envelope (sobre) id when a valid passport exists.
        /// </summary>
        [HttpGet, ActionName("GenerarCRArchivo")]
        public string GenerarCRArchivo(uint id)
        {
            var passport = TelnotraMembershipManager.GetCurrentPassport();
            if (passport != null && passport.IsValid)
                return BackgroundTask.Prepare(id, GenerarCRArchivoTask);
            return null;
        }

        /// <summary>
        /// Loads the envelope, fails on an unknown id, binds its documents to the subreport and
        /// prints their count.
        /// </summary>
        public void GenerarCRArchivoTask(TaskDetail task, out string fileID)
        {
            // Obtener Sobre
            uint id = (uint)task.Data;
            var sobre = BMCreditoReal.ObtenerSobre(id);
            if (sobre == null)
                throw new TelnotraException(Resources.CRCesionNoLocalizada);

            // Generar reporte
            var report = new CRArchivo();
            report.DataSource = sobre;
            report.subDetalles.DataSource = sobre.Documentos;

            var u = BMPersonal.ObtenerEmpleado(sobre.CreadoPor);
            report.ReportParameters["Elaboro"].Value = u.Nombre;
            // NumDoctos counts the same Documentos list bound to subDetalles.
            report.ReportParameters["NumDoctos"].Value = sobre.Documentos.Count;
            AgregarParametrosGenericos(report, true);

            var f = DownloadManager.CreateFile();
            Nyx.Controllers.ReportesController.GuardarComoPDF(report, f);
            fileID = f.HASH;
        }

#endregion

#endregion

#region Catálogos
        
        /// <summary>
        /// Takes the export options in the request body and queues them for the catalogue workbook.
        /// </summary>
        [HttpPost, ActionName("GenerarExportacionArticulos")]
        public string GenerarExportacionArticulos(ExportacionArticulosModel opciones)
        {
            var passport = TelnotraMembershipManager.GetCurrentPassport();
            if (passport != null && passport.IsValid)
                return BackgroundTask.Prepare(opciones, GenerarExportacionArticulosTask);
            return null;
        }

        /// <summary>
        /// Builds one workbook with sheets in this order: Marcas, Lineas, Extensiones, Articulos,
        /// Caracteristicas. The article list returned by GenerarArticulos is passed on so the
        /// features sheet covers only the exported articles.
        /// </summary>
        public void GenerarExportacionArticulosTask(TaskDetail task, out string fileID)
        {
            var f = DownloadManager.CreateFile(FileType.EXCEL);
            var o = task.Data as ExportacionArticulosModel;
            using (var p = new OfficeOpenXml.ExcelPackage())
            {
                p.Workbook.Properties.Author = "Nyx ® Telnotra Software";
                p.Workbook.Properties.Title = "Interfaz";
                // create the default style
                var style = p.Workbook.Styles.CreateNamedStyle("default");
                style.Style.Font.Name = "Segoe UI";
                style.Style.Font.Size = 10;
                // GENERACION
                // Marcas
                GenerarMarcas(p);
                // Lineas
                GenerarLineas(p);
                // Extensiones
                GenerarExtensiones(p);
                // Articulos
                var articulos = GenerarArticulos(p, o);
                // Caracteristicas
                GenerarCaracteristicas(p, articulos, o.AgregarDimensiones);
                // ESCITURA
                var excelFile = new FileInfo(f.Filepath);
                // The package is written to the path CreateFile reserved, and the file's HASH is
                // returned after the using block ends.
                p.SaveAs(excelFile);
            }
            fileID = f.HASH;
        }

        /// <summary>
        /// Lists active brands: headers in row 1 and one row per brand from row 2.
        /// </summary>
        public void GenerarMarcas(OfficeOpenXml.ExcelPackage pkg)
        {
            // Generar hoja
            var marcasWorksheet = pkg.Workbook.Worksheets.Add("Marcas");
            // Sheet
            marcasWorksheet.Name = "Marcas"; //Setting Sheet's name
            marcasWorksheet.Cells.StyleName = "default";
            // Marcas
            var marcas = BMArticulos.ObtenerMarcas(Status.Activo, 0, 0);
            int row = 1;
            // Agregar cabeceras
            marcasWorksheet.Cells[row, 1].Value = "Id";
            // The post-increment in the indexer writes to the current row and then moves row down
            // for the next line.
            marcasWorksheet.Cells[row++, 2].Value = "Nombre";
            foreach (var item in marcas)
            {
                marcasWorksheet.Cells[row, 1].Value = item.Id;
                marcasWorksheet.Cells[row++, 2].Value = item.Nombre;
            }
        }

        /// <summary>
        /// Lists active lines of the Almacenable type with the same two-column layout as brands.
        /// </summary>
        public void GenerarLineas(OfficeOpenXml.ExcelPackage pkg)
        {
            // Generar hoja
            var lineasWorksheet = pkg.Workbook.Worksheets.Add("Lineas");
            // Sheet
            lineasWorksheet.Name = "Lineas"; //Setting Sheet's name
            lineasWorksheet.Cells.StyleName = "default";
            // Lineas
            var lineas = BMArticulos.ObtenerLineas(TipoArticulo.Almacenable, Status.Activo, 0, 0);
            int row = 1;
            // Agregar cabeceras
            lineasWorksheet.Cells[row, 1].Value = "Id";
            lineasWorksheet.Cells[row++, 2].Value = "Nombre";
            foreach (var item in lineas)
            {
                lineasWorksheet.Cells[row, 1].Value = item.Id;
                lineasWorksheet.Cells[row++, 2].Value = item.Nombre;
            }
        }

        /// <summary>
        /// Lists active extensions with their IdLinea, so each extension can be matched to a row on
        /// the Lineas sheet.
        /// </summary>
        public void GenerarExtensiones(OfficeOpenXml.ExcelPackage pkg)
        {
            // Generar hoja
            var extensionesWorksheet = pkg.Workbook.Worksheets.Add("Extensiones");
            // Sheet
            extensionesWorksheet.Name = "Extensiones"; //Setting Sheet's name
            extensionesWorksheet.Cells.StyleName = "default";
            // Extensiones
            var extensiones = BMArticulos.ObtenerExtensiones(0, TipoEntrega.Almacenable, Status.Activo, 0, 0);
            int row = 1;
            // Agregar cabeceras
            extensionesWorksheet.Cells[row, 1].Value = "Id";
            extensionesWorksheet.Cells[row, 2].Value = "IdLinea";
            extensionesWorksheet.Cells[row++, 3].Value = "Nombre";
            foreach (var item in extensiones)
            {
                extensionesWorksheet.Cells[row, 1].Value = item.Id;
                extensionesWorksheet.Cells[row, 2].Value = item.IdLinea;
                extensionesWorksheet.Cells[row++, 3].Value = item.Nombre;
            }
        }

        /// <summary>
        /// Writes one row per active article of the export branch's region that has a positive base
        /// or offer price. It returns those articles with their features attached.
        /// </summary>
        public Articulos GenerarArticulos(OfficeOpenXml.ExcelPackage pkg, ExportacionArticulosModel opciones)
        {
            // Generar hoja
            var articulosWorksheet = pkg.Workbook.Worksheets.Add("Articulos");
            // Sheet
            articulosWorksheet.Name = "Articulos"; //Setting Sheet's name
            articulosWorksheet.Cells.StyleName = "default";
            // Sucursal exportadora
            var idSucursalExportacion = Globals.SucursalSitioWeb;
            var sexp = BMSucursales.ObtenerSucursal(idSucursalExportacion);
            if (sexp == null)
                throw new TelnotraException(Resources.SucursalNoLocalizada);
            var idRegionExportadora = sexp.IdRegion;
            var caractPeso = Globals.CaracteristicaPeso;
            var caractAlto = Globals.CaracteristicaAlto;
            var caractAncho = Globals.CaracteristicaAncho;
            var caractProfundidad = Globals.CaracteristicaProfundidad;
            var sucursales = opciones.Sucursales;
            // Obtenemos los articulos de precios activos de la región exportadora
            var articulos = DAArticulos.ObtenerPorRegion(idRegionExportadora, Status.Activo, null);

            int row = 1;
            int col = 1;
            articulosWorksheet.Cells[row, col++].Value = "Id";
            articulosWorksheet.Cells[row, col++].Value = "IdMarca";
            articulosWorksheet.Cells[row, col++].Value = "IdExtension";
            articulosWorksheet.Cells[row, col++].Value = "Modelo";
            articulosWorksheet.Cells[row, col++].Value = "Descripcion";
            articulosWorksheet.Cells[row, col++].Value = "Resumen";
            articulosWorksheet.Cells[row, col++].Value = "PrecioBase";
            articulosWorksheet.Cells[row, col++].Value = "PrecioOferta";
            articulosWorksheet.Cells[row, col++].Value = "PrecioExtra";
            articulosWorksheet.Cells[row, col++].Value = "CantidadEnStock";
            articulosWorksheet.Cells[row, col++].Value = "Peso";
            articulosWorksheet.Cells[row, col++].Value = "Profundidad";
            articulosWorksheet.Cells[row, col++].Value = "Ancho";
            articulosWorksheet.Cells[row, col++].Value = "Alto";
            articulosWorksheet.Cells[row, col++].Value = "Descontinuado";
            articulosWorksheet.Cells[row, col++].Value = "Liquidacion";
            articulosWorksheet.Cells[row, col++].Value = "IdCaracteristica";
            // Eighteen header columns; the row++ here moves to the first data row.
            articulosWorksheet.Cells[row++, col++].Value = "Caracteristica";
            bool seguir;
            // Por cada artículo
            Articulos articulosPorAgregar = new Articulos();
            // Only active articles are processed, and an article is skipped when neither its base
            // nor its offer price is above zero.
            foreach (var articulo in articulos)
            {
                if (articulo.Status != Status.Activo)
                    continue;
                var idArticulo = articulo.Id;
                decimal pOferta = 0, pBase = 0;
                // seguir turns true once either price read from the list is positive. Prices with
                // other ids are ignored.
                seguir = false;
                var precios = BMArticulos.ObtenerPreciosPorArticulo(idArticulo, idRegionExportadora , TipoPrecio.Venta, Status.Activo);
                foreach (var item in precios)
                {
                    switch ((Precios)item.IdPrecio)
                    {
                        case Precios.PrecioBase:
                            pBase = item.Importe;
                            seguir = (seguir) || (pBase > 0);
                            break;
                        case Precios.PrecioOferta:
                            pOferta = item.Importe;
                            seguir = (seguir) || (pOferta > 0);
                            break;
                    }
                }

                // Revisar que el articulo contenga precios en los conceptos activos de lo contrario se salta
                if (!seguir)
                {
                    continue;
                }

                // A negative price takes the other one's value. A price missing from the list
                // stays 0, so an article with only a 500 offer keeps base 0 and offer 500.
                if (pBase < 0)
                    pBase = pOferta;
                if (pOferta < 0)
                    pOferta = pBase;

                // Stock is summed over the requested branches, skipping id 0, so branches 3, 0 and
                // 5 holding 2 and 4 give 6. Without a branch list, only the export branch is
                // counted.
                uint cant = 0;
                if(sucursales!= null && sucursales.Length > 0)
                {
                    foreach (var s in sucursales)
                    {
					    if(s != 0)
						   cant += BMAlmacenes.ObtenerExistenciaDisponible(s, idArticulo);
					}
                }
                else
                {
	                if(idSucursalExportacion != 0)
			               cant = BMAlmacenes.ObtenerExistenciaDisponible(idSucursalExportacion, idArticulo);
                }
                // Obtener las caractarísticas
                var peso = (Caracteristica)null;
                var alto = (Caracteristica)null;
                var ancho = (Caracteristica)null;
                var profundidad = (Caracteristica)null;
                // Features whose id equals one of the configured weight, height, width or depth
                // ids fill that dimension; if the same id appears twice, the last one wins.
                var caracteristicas = BMArticulos.ObtenerCaracteristicasPorArticulo(idArticulo, Status.Activo, 0, 0);
                if (caracteristicas.Count > 0)
                {
                    // Buscar por las presentizadas
                    foreach (var caract in caracteristicas)
                    {
                        var idCaract = caract.Id;
                        if (caractPeso == idCaract) peso = caract;
                        else if (caractAlto == idCaract) alto = caract;
                        else if (caractAncho == idCaract) ancho = caract;
                        else if (caractProfundidad == idCaract) profundidad = caract;
                    }
                }
                // Asignar al artículo sus características
                articulo.Caracteristicas = caracteristicas;
                // Obtener el articulo
                var miArticulo = BMArticulos.ObtenerParaWeb(idArticulo);
                // Agregar datos
                col = 1;
                // Description and summary come from the web version of the article when
                // ObtenerParaWeb finds one, and otherwise from the regional record.
                articulosWorksheet.Cells[row, col++].Value = idArticulo;
                articulosWorksheet.Cells[row, col++].Value = articulo.IdMarca;
                articulosWorksheet.Cells[row, col++].Value = articulo.IdExtension;
                articulosWorksheet.Cells[row, col++].Value = articulo.Modelo;
                articulosWorksheet.Cells[row, col++].Value = miArticulo != null ? miArticulo.Descripcion : articulo.Descripcion;
                articulosWorksheet.Cells[row, col++].Value = miArticulo != null ? miArticulo.Resumen : articulo.Resumen;
                articulosWorksheet.Cells[row, col++].Value = pBase;
                articulosWorksheet.Cells[row, col++].Value = pOferta;
                // The PrecioExtra column is filled with the same offer price as PrecioOferta.
                articulosWorksheet.Cells[row, col++].Value = pOferta;
                articulosWorksheet.Cells[row, col++].Value = cant;
                // A missing dimension is written as the text "0", while found ones use the
                // feature's Valor.
                articulosWorksheet.Cells[row, col++].Value = peso != null ? peso.Valor : "0";
                articulosWorksheet.Cells[row, col++].Value = profundidad != null ? profundidad.Valor : "0";
                articulosWorksheet.Cells[row, col++].Value = ancho != null ? ancho.Valor : "0";
                articulosWorksheet.Cells[row, col++].Value = alto != null ? alto.Valor : "0";
                // The discontinued and clearance flags are written as S or N.
                articulosWorksheet.Cells[row, col++].Value = (articulo.Descontinuado == Logical.True) ? "S" : "N";
                articulosWorksheet.Cells[row, col++].Value = (articulo.Liquidacion == Logical.True) ? "S" : "N";
                articulosWorksheet.Cells[row, col++].Value = articulo.IdCaracteristica;
                articulosWorksheet.Cells[row++, col++].Value = articulo.Caracteristica;

                // The article keeps the features attached above, so GenerarCaracteristicas can
                // reuse them instead of querying again.
                articulosPorAgregar.Add(articulo);
            }

            return articulosPorAgregar;
        }

        /// <summary>
        /// Writes one row per feature of each exported article. The four dimension features are
        /// left out unless agregarDimensiones is true.
        /// </summary>
        public void GenerarCaracteristicas(OfficeOpenXml.ExcelPackage pkg, Articulos articulos, bool agregarDimensiones)
        {
            // Generar hoja
            var caracteristicasWorksheet = pkg.Workbook.Worksheets.Add("Caracteristicas");
            // Sheet
            caracteristicasWorksheet.Name = "Caracteristicas"; //Setting Sheet's name
            caracteristicasWorksheet.Cells.StyleName = "default";
            int row = 1, col = 1;
            // Agregar cabeceras
            caracteristicasWorksheet.Cells[row, col++].Value = "Id";
            caracteristicasWorksheet.Cells[row, col++].Value = "IdArticulo";
            caracteristicasWorksheet.Cells[row, col++].Value = "Nombre";
            caracteristicasWorksheet.Cells[row++, col++].Value = "Valor";

            var caractPeso = Globals.CaracteristicaPeso;
            var caractAlto = Globals.CaracteristicaAlto;
            var caractAncho = Globals.CaracteristicaAncho;
            var caractProfundidad = Globals.CaracteristicaProfundidad;

            // Por cada artículo
            foreach (var articulo in articulos)
            {
                var idArticulo = articulo.Id;
                // Buscar sus características
                var caracteristicas =  articulo.Caracteristicas;
                // Features are queried again only when the article arrives with a null or empty
                // list.
                if (caracteristicas == null || caracteristicas.Count < 1)
                    caracteristicas = BMArticulos.ObtenerCaracteristicasPorArticulo(idArticulo, Status.Activo, 0, 0);
                foreach (var c in caracteristicas)
                {
                    var idCaract = c.Id;
                    if (!agregarDimensiones)
                    {
                        // The dimension ids are the same Globals values used for the Articulos
                        // sheet columns, so turning agregarDimensiones off keeps them from
                        // appearing on both sheets.
                        if ((idCaract == caractPeso) || (idCaract == caractAlto) || (idCaract == caractAncho) || (idCaract == caractProfundidad))
                            continue;
                    }
                    // Agregar datos
                    col = 1;
                    caracteristicasWorksheet.Cells[row, col++].Value = idCaract;
                    caracteristicasWorksheet.Cells[row, col++].Value = idArticulo;
                    caracteristicasWorksheet.Cells[row, col++].Value = c.Nombre;
                    caracteristicasWorksheet.Cells[row++, col++].Value = c.Valor;
                }
            }
        }
#endregion

#region Utilerias

        /// <summary>
        /// Fills the parameters shared by the reports, and every name used here must exist in the
        /// report definition. SucursalActiva is blanked, Version comes from the assembly, and
        /// Usuario and Puesto come from the given employee or the session employee.
        /// </summary>
        public static void AgregarParametrosGenericos(Report reporte, bool agregarAppInfo = false, Empleado empleado = null)
        {
            reporte.ReportParameters["SucursalActiva"].Value = string.Empty;
            reporte.ReportParameters["Version"].Value = AssemblyUtility.GetApplicationVersionNumber(); //Version
            // Callers that already hold an employee pass it in; otherwise the session employee is
            // used, and that employee's Puesto must be loaded for the next lines.
            if (empleado == null)
                empleado = BMPersonal.ObtenerEmpleadoEnSesion();
            reporte.ReportParameters["Usuario"].Value = empleado.Nombre;
            reporte.ReportParameters["Puesto"].Value = empleado.Puesto.Nombre;

            // Company name, address, phones and application name are added only when a caller asks
            // for them, as the receipt and CR reports do.
            if (agregarAppInfo)
            {
                reporte.ReportParameters["Empresa"].Value = Globals.NombreEmpresa;
                reporte.ReportParameters["Direccion"].Value = Globals.DireccionEmpresa;
                reporte.ReportParameters["Telefonos"].Value = Globals.TelefonosEmpresa;
                reporte.ReportParameters["Aplicacion"].Value = Globals.NombreProyecto;
            }
        }
#endregion
    }
}
