/*
 * Serves the purchasing screens and builds downloadable PDF reports of invoices and their
 * payments. The screen actions only render a page with the current user's profile. Each report
 * action follows one path. It queries rows through DAComprobanteProveedor and flattens them into a
 * DataTable, whose column order must match the values in every Rows.Add. It then copies that table
 * into a DataSet as DataTable1, binds it to a Crystal Reports .rpt file, exports a PDF into a
 * configured folder and streams that file back as an attachment. The controller has no fields;
 * every working value is a local of its own action.
 */
using Nyx.DataLibrary.Data;
using Nyx.Entities;
using Nyx.Models;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Web.Mvc;
using Zeion.Helpers;
using Zeion.Security;

namespace Nyx.Controllers
{
    /// <summary>
    /// ZeionAuthorize is applied to the whole class, so every action below, the report downloads
    /// included, passes through it.
    /// </summary>
    [ZeionAuthorize]
    public class ComprasController : Controller
    {
        /// <summary>
        /// Like the other screen actions down to ReporteFacturasFechas, this renders the view named
        /// after the action, with UserProfile.Current as its model, and does nothing else.
        /// </summary>
        public ActionResult Cotizacion()
        {
            return View(UserProfile.Current);
        }

        public ActionResult Orden()
        {
            return View(UserProfile.Current);
        }

        public ActionResult Compra()
        {
            return View(UserProfile.Current);
        }

        public ActionResult NotasCredito()
        {
            return View(UserProfile.Current);
        }

        public ActionResult AplicacionPagos()
        {
            return View(UserProfile.Current);
        }

        public ActionResult OrdenesPagos()
        {
            return View(UserProfile.Current);
        }

        public ActionResult OrdenesPagospolizas()
        {
            return View(UserProfile.Current);
        }

        public ActionResult AutorizacionPagos()
        {
            return View(UserProfile.Current);
        }

        public ActionResult AutorizacionPagosMobil()
        {
            return View(UserProfile.Current);
        }

        public ActionResult CancelarFacturas()
        {
            return View(UserProfile.Current);
        }

        public ActionResult ReporteFacturas()
        {
            return View(UserProfile.Current);
        }


        public ActionResult ReporteFacturasFechas()
        {
            return View(UserProfile.Current);
        }



        /// <summary>
        /// Builds the payment report for request id. For each purchase linked to the request, it
        /// fetches that purchase's lines and writes one table row per line, repeating the
        /// invoice-level data of the first line. The PDF is sent as
        /// PDFReporte_Pagos_A_Proveedor.pdf. If the queries return nothing, the table stays empty
        /// and an empty report is still exported and sent.
        /// </summary>
        public ActionResult ProyectGenFacts(uint id, string recibirhorahoy)
        {
            //create datatable columnas
            DataTable dt = new DataTable();
            // Rows.Add below fills these columns by position. Adding, removing or reordering a
            // column needs the same change in every Rows.Add call, and the names are what the
            // report's DataTable1 binds to.
            dt.Columns.Add("Factura", Type.GetType("System.String"));
            dt.Columns.Add("FechaHoy", Type.GetType("System.String"));
            // The date columns are string-typed while DateTime locals are passed in, so the table
            // holds the dates as text rather than as DateTime values.
            dt.Columns.Add("FechaEntrega", Type.GetType("System.String"));
            dt.Columns.Add("FechaFactura", Type.GetType("System.String"));
            dt.Columns.Add("FechaProgramada", Type.GetType("System.String"));
            dt.Columns.Add("FechaDePago", Type.GetType("System.String"));
            dt.Columns.Add("FechaNotaCredito", Type.GetType("System.String"));
            dt.Columns.Add("MetodoPago", Type.GetType("System.String"));
            dt.Columns.Add("NombreBanco", Type.GetType("System.String"));
            dt.Columns.Add("ObservacionesSolicitud", Type.GetType("System.String"));
            dt.Columns.Add("ReferenciaDesglose", Type.GetType("System.String"));

            dt.Columns.Add("SaldoActual", Type.GetType("System.Decimal"));
            dt.Columns.Add("TipoDesglose", Type.GetType("System.String"));
            dt.Columns.Add("Referencia", Type.GetType("System.String"));
            dt.Columns.Add("vencimiento", Type.GetType("System.String"));
            dt.Columns.Add("ImporteProveedorDesglose", Type.GetType("System.Decimal"));
            dt.Columns.Add("ImporteSolicitud", Type.GetType("System.Decimal"));
            dt.Columns.Add("ImporteCompra", Type.GetType("System.Decimal"));

            dt.Columns.Add("Titulo", Type.GetType("System.String"));
            dt.Columns.Add("Resumen", Type.GetType("System.String"));
            dt.Columns.Add("Nombre", Type.GetType("System.String"));
            dt.Columns.Add("Empresa", Type.GetType("System.String"));
            dt.Columns.Add("Direccionn", Type.GetType("System.String"));
            dt.Columns.Add("Telefono", Type.GetType("System.String"));
            dt.Columns.Add("SumImporPagos", Type.GetType("System.Decimal"));
            // IdSolicitudN is a string column but receives the int Addicionales.
            dt.Columns.Add("IdSolicitudN", Type.GetType("System.String"));
            dt.Columns.Add("EstatusSoli", Type.GetType("System.String"));

            // These locals carry one row's values from the assignments in the inner loop to
            // Rows.Add. All 27 are reassigned on every pass, so no value from a previous line
            // reaches the next row.
            string sfacturaPdf = "";
            string shoracrystal = "";
            DateTime sfechaentrega = new DateTime();
            DateTime sfechafactura = new DateTime();
            DateTime sfechaprogramada = new DateTime();
            DateTime rsfechadepago = new DateTime();
            DateTime rsfechanotaCredito = new DateTime();
            string rsmetodopago = "";
            string rsnombrebanco = "";
            string rsobservacionestrue = "";
            string rsreferenciadesglose = "";
            decimal rssaldoactualdes = 0;
            string rstipodesglose = "";
            string rsreferencia = "";
            DateTime rsvencimiento = new DateTime();
            decimal rsimporteproveedordesglose = 0;
            decimal rsimportesolicitud = 0;
            decimal rsimportecompra = 0;

            string rstitulo = "";
            string rsresumen = "";
            string rsnombre = "";
            string rsempresa = "";
            string rsdireccion = "";
            string rstelefono = "";
            decimal rsSumaImp = 0;
            int Addicionales = 0;
            string rsEstatusSolicitud = "";


            // First query: the purchases tied to request id. Only each item's IdCompras is used
            // from it.
            GenPdf2reporteVfVps generarpdf = DAComprobanteProveedor.GenReporteFacturasVsolicitudesre(id);

            int mostGeneraFact = 0;

            // Rows are added purchase by purchase, in the order the first query returns them, and
            // in line order within each purchase.
            for (int i = 0; i < generarpdf.Count; i++)
            {
                mostGeneraFact = generarpdf[i].IdCompras;
                // Convert.ToUInt32 throws OverflowException for a negative IdCompras, which ends
                // the action before any file is written.
                uint devolValuecom = Convert.ToUInt32(mostGeneraFact);
                // Second query: the lines of one purchase for this request. Item 0 supplies the
                // invoice-level fields of every row, and item p supplies the per-payment fields.
                GenPdf2reporteVfVps genpdfmostrarcasi = DAComprobanteProveedor.GenReporteVariasFacturasdelProveedorre(devolValuecom, id);
                // A purchase with no lines adds no row and never reads item 0, so the fixed index
                // is only reached when at least one line exists.
                for (int p = 0; p < genpdfmostrarcasi.Count; p++)
                {
                    // Because these are read from index 0, every row of one purchase repeats the
                    // same invoice number, dates, balance, reference, due date, purchase amount
                    // and name.
                    sfacturaPdf = genpdfmostrarcasi[0].FacturaPdf;
                    shoracrystal = recibirhorahoy;
                    sfechaentrega = genpdfmostrarcasi[0].FechaEntrega;
                    sfechafactura = genpdfmostrarcasi[0].FechaFactura;
                    sfechaprogramada = genpdfmostrarcasi[0].FechaProgramada;
                    rssaldoactualdes = genpdfmostrarcasi[0].SaldoActualDes;
                    rsreferencia = genpdfmostrarcasi[0].Referenciapdf;
                    rsvencimiento = genpdfmostrarcasi[0].vencimiento;
                    rsimportecompra = genpdfmostrarcasi[0].ImporteCompra;
                    // The heading and company texts are the same fixed literals on every row.
                    rstitulo = "Relación de las Facturas con sus pagos correspondientes";
                    rsresumen = "La Solicitud fue aplicada a la facturas: ";
                    rsnombre = genpdfmostrarcasi[0].Nombre;
                    rsempresa = "Comercial Ejemplo S.A. de C.V.";
                    rsdireccion = "Calle Ejemplo No. 100 Col. Centro, Ciudad Ejemplo, México C.P. 00000";
                    rstelefono = "Teléfono (000) 000-00-00";
                    // ImporteSolicitud and ImporteProveedorDesglose both take the line's
                    // Importeproveedordesglose, so those two columns always hold the same amount.
                    rsimportesolicitud = genpdfmostrarcasi[p].Importeproveedordesglose;
                    rsimporteproveedordesglose = genpdfmostrarcasi[p].Importeproveedordesglose;
                    rsfechadepago = genpdfmostrarcasi[p].FechaDePago;
                    rsfechanotaCredito = genpdfmostrarcasi[p].FechanotaCredito;
                    rsmetodopago = genpdfmostrarcasi[p].MetodoPagoDes;
                    rsnombrebanco = genpdfmostrarcasi[p].NombreBanco;
                    rsobservacionestrue = genpdfmostrarcasi[p].ObservacionesTrue;
                    rsreferenciadesglose = genpdfmostrarcasi[p].ReferenciaDesglose;
                    rstipodesglose = genpdfmostrarcasi[p].Tipodesglose;
                    // SumImporPagos and IdSolicitudN come from item 0, so they are equal on all
                    // rows of a purchase.
                    rsSumaImp = genpdfmostrarcasi[0].SumImporPagos;
                    Addicionales = genpdfmostrarcasi[0].IdSolicitudN;
                    rsEstatusSolicitud = genpdfmostrarcasi[p].EstatusSoli;
                    // This is an exact, case-sensitive comparison. Any method text other than
                    // exactly "Nota de Credito" counts as a payment, and its note-only columns
                    // (observations, status, breakdown type) are replaced by dashes.
                    if (rsmetodopago != "Nota de Credito")
                    {
                        rsobservacionestrue = "-------------";
                        rsEstatusSolicitud = "-------";
                        rstipodesglose = "-------";
                    }

                    // One row per line. The 27 values line up with the 27 columns above; for
                    // example, rsfechadepago, the sixth value, fills FechaDePago.
                    dt.Rows.Add(sfacturaPdf, shoracrystal, sfechaentrega, sfechafactura, sfechaprogramada,rsfechadepago, rsfechanotaCredito, rsmetodopago, rsnombrebanco, rsobservacionestrue,
                    rsreferenciadesglose,rssaldoactualdes,rstipodesglose,rsreferencia,rsvencimiento,rsimporteproveedordesglose, rsimportesolicitud, rsimportecompra,rstitulo,
                    rsresumen,rsnombre,rsempresa,rsdireccion,rstelefono, rsSumaImp, Addicionales, rsEstatusSolicitud);
                }
            }

            //reporte//
            CrystalDecisions.CrystalReports.Engine.ReportDocument reporte = new CrystalDecisions.CrystalReports.Engine.ReportDocument();
            // APL.RPTPath is joined to the file name by plain concatenation, so the setting must
            // end with a path separator for the file to be found inside that folder.
            string varpdf = ResourceHelper.GetAppSetting("APL.RPTPath").ToString();
            reporte.Load(varpdf + "FinalProyectNyxSNCVfVs.rpt");
            DataSet ds = new DataSet();
            // The table is copied and the copy is named DataTable1, the table name the report's
            // data is matched on; dt keeps its default empty name.
            DataTable dt2 = dt.Copy();
            dt2.TableName = "DataTable1";
            ds.Tables.Add(dt2);
            // SetDataSource comes after Load because it binds to the tables of the report that was
            // just loaded.
            reporte.SetDataSource(ds);


            string urlTimbrado = ResourceHelper.GetAppSetting("CFD.PDFFormByKey").ToString();
            // APL.PDFPathR is the export folder and is also joined by concatenation, so it needs a
            // trailing separator too.
            string rutaxml = ResourceHelper.GetAppSetting("APL.PDFPathR").ToString();
            var guid = Guid.NewGuid();
            // Each request exports to a file of its own (its guid), so concurrent requests never
            // serve each other's output; the download keeps the report's name.
            string archivopdf1 = rutaxml + "PDFReporte_Pagos_A_Proveedor" + guid + ".pdf";
            string archivopdf1Name = "PDFReporte_Pagos_A_Proveedor.pdf";

            // ExportToDisk writes the PDF to archivopdf1 on the server, and the response below
            // reads it back from that same path, so the two must stay equal.
            reporte.ExportToDisk(CrystalDecisions.Shared.ExportFormatType.PortableDocFormat, archivopdf1);
           
            // The report object is released once the file exists; the download is served from the
            // file, not from the report.
            reporte.Close();
            reporte.Dispose();



            string fqns = archivopdf1Name;
            string pathtoupload = archivopdf1;
            System.IO.FileInfo toDownload =
                  new System.IO.FileInfo(pathtoupload);
            // fqns already ends in ".pdf", so no second extension is added.
            Response.AddHeader("Content-Disposition", "attachment; filename=" + fqns);
            // An octet-stream type with an attachment disposition makes the browser save the file
            // instead of displaying it.
            Response.ContentType = "application/octet-stream";
            // Sends the file exported above under the fixed download name.
            Response.WriteFile(toDownload.FullName);
            // Response.End ends the response; in MVC the action still runs on and returns null, which
            // writes nothing more.
            Response.End();

            return null;

        }


        /// <summary>
        /// Same report as ProyectGenFacts, narrowed to one invoice: a row is added only when the
        /// purchase's first line has FacturaPdf equal to sendFactura. Both queries still run for
        /// every purchase of the request, and lines of non-matching purchases are read and dropped.
        /// If no invoice matches, an empty report is exported and sent.
        /// </summary>
        public ActionResult ProyectGenFactsFacts(uint id, string recibirhorahoy, string sendFactura)
        {
            //create datatable columnas
            DataTable dt = new DataTable();
            // Same 27 columns in the same order as ProyectGenFacts. Both actions bind
            // FinalProyectNyxSNCVfVs.rpt, so a column change in one must be made in the other as
            // well.
            dt.Columns.Add("Factura", Type.GetType("System.String"));
            dt.Columns.Add("FechaHoy", Type.GetType("System.String"));
            dt.Columns.Add("FechaEntrega", Type.GetType("System.String"));
            dt.Columns.Add("FechaFactura", Type.GetType("System.String"));
            dt.Columns.Add("FechaProgramada", Type.GetType("System.String"));
            dt.Columns.Add("FechaDePago", Type.GetType("System.String"));
            dt.Columns.Add("FechaNotaCredito", Type.GetType("System.String"));
            dt.Columns.Add("MetodoPago", Type.GetType("System.String"));
            dt.Columns.Add("NombreBanco", Type.GetType("System.String"));
            dt.Columns.Add("ObservacionesSolicitud", Type.GetType("System.String"));
            dt.Columns.Add("ReferenciaDesglose", Type.GetType("System.String"));

            dt.Columns.Add("SaldoActual", Type.GetType("System.Decimal"));
            dt.Columns.Add("TipoDesglose", Type.GetType("System.String"));
            dt.Columns.Add("Referencia", Type.GetType("System.String"));
            dt.Columns.Add("vencimiento", Type.GetType("System.String"));
            dt.Columns.Add("ImporteProveedorDesglose", Type.GetType("System.Decimal"));
            dt.Columns.Add("ImporteSolicitud", Type.GetType("System.Decimal"));
            dt.Columns.Add("ImporteCompra", Type.GetType("System.Decimal"));

            dt.Columns.Add("Titulo", Type.GetType("System.String"));
            dt.Columns.Add("Resumen", Type.GetType("System.String"));
            dt.Columns.Add("Nombre", Type.GetType("System.String"));
            dt.Columns.Add("Empresa", Type.GetType("System.String"));
            dt.Columns.Add("Direccionn", Type.GetType("System.String"));
            dt.Columns.Add("Telefono", Type.GetType("System.String"));
            dt.Columns.Add("SumImporPagos", Type.GetType("System.Decimal"));
            dt.Columns.Add("IdSolicitudN", Type.GetType("System.String"));
            dt.Columns.Add("EstatusSoli", Type.GetType("System.String"));
          

            string sfacturaPdf = "";
            string shoracrystal = "";
            DateTime sfechaentrega = new DateTime();
            DateTime sfechafactura = new DateTime();
            DateTime sfechaprogramada = new DateTime();
            DateTime rsfechadepago = new DateTime();
            DateTime rsfechanotaCredito = new DateTime();
            string rsmetodopago = "";
            string rsnombrebanco = "";
            string rsobservacionestrue = "";
            string rsreferenciadesglose = "";
            decimal rssaldoactualdes = 0;
            string rstipodesglose = "";
            string rsreferencia = "";
            DateTime rsvencimiento = new DateTime();
            decimal rsimporteproveedordesglose = 0;
            decimal rsimportesolicitud = 0;
            decimal rsimportecompra = 0;

            string rstitulo = "";
            string rsresumen = "";
            string rsnombre = "";
            string rsempresa = "";
            string rsdireccion = "";
            string rstelefono = "";
            decimal rsSumaImp = 0;
            int Addicionales = 0;
            string rsEstatusSolicitud = "";

            // The query pair and the row building repeat ProyectGenFacts step for step; only the
            // filter before Rows.Add differs.
            GenPdf2reporteVfVps generarpdf = DAComprobanteProveedor.GenReporteFacturasVsolicitudesre(id);

            int mostGeneraFact = 0;

            for (int i = 0; i < generarpdf.Count; i++)
            {
                mostGeneraFact = generarpdf[i].IdCompras;
                // A negative IdCompras makes this throw OverflowException, as in ProyectGenFacts.
                uint devolValuecom = Convert.ToUInt32(mostGeneraFact);
                GenPdf2reporteVfVps genpdfmostrarcasi = DAComprobanteProveedor.GenReporteVariasFacturasdelProveedorre(devolValuecom, id);
                for (int p = 0; p < genpdfmostrarcasi.Count; p++)
                {
                    sfacturaPdf = genpdfmostrarcasi[0].FacturaPdf;
                    shoracrystal = recibirhorahoy;
                    sfechaentrega = genpdfmostrarcasi[0].FechaEntrega;
                    sfechafactura = genpdfmostrarcasi[0].FechaFactura;
                    sfechaprogramada = genpdfmostrarcasi[0].FechaProgramada;
                    rssaldoactualdes = genpdfmostrarcasi[0].SaldoActualDes;
                    rsreferencia = genpdfmostrarcasi[0].Referenciapdf;
                    rsvencimiento = genpdfmostrarcasi[0].vencimiento;
                    rsimportecompra = genpdfmostrarcasi[0].ImporteCompra;
                    rstitulo = "Relación de las Facturas con sus pagos correspondientes";
                    rsresumen = "La Solicitud fue aplicada a la facturas: ";
                    rsnombre = genpdfmostrarcasi[0].Nombre;
                    rsempresa = "Comercial Ejemplo S.A. de C.V.";
                    rsdireccion = "Calle Ejemplo No. 100 Col. Centro, Ciudad Ejemplo, México C.P. 00000";
                    rstelefono = "Teléfono (000) 000-00-00";
                    rsimportesolicitud = genpdfmostrarcasi[p].Importeproveedordesglose;
                    rsimporteproveedordesglose = genpdfmostrarcasi[p].Importeproveedordesglose;
                    rsfechadepago = genpdfmostrarcasi[p].FechaDePago;
                    rsfechanotaCredito = genpdfmostrarcasi[p].FechanotaCredito;
                    rsmetodopago = genpdfmostrarcasi[p].MetodoPagoDes;
                    rsnombrebanco = genpdfmostrarcasi[p].NombreBanco;
                    rsobservacionestrue = genpdfmostrarcasi[p].ObservacionesTrue;
                    rsreferenciadesglose = genpdfmostrarcasi[p].ReferenciaDesglose;
                    rstipodesglose = genpdfmostrarcasi[p].Tipodesglose;
                    rsSumaImp = genpdfmostrarcasi[0].SumImporPagos;
                    Addicionales = genpdfmostrarcasi[0].IdSolicitudN;
                    rsEstatusSolicitud = genpdfmostrarcasi[p].EstatusSoli;
                    if (rsmetodopago != "Nota de Credito")
                    {
                        rsobservacionestrue = "-------------";
                        rsEstatusSolicitud = "-------";
                        rstipodesglose = "-------";
                    }
                    // The test reads item 0, so a purchase's lines are kept or dropped together.
                    // The comparison is exact and case-sensitive, and a null sendFactura matches
                    // only a null FacturaPdf.
                    if (genpdfmostrarcasi[0].FacturaPdf == sendFactura)
                    {
                        // Same 27-value order as the columns above.
                        dt.Rows.Add(sfacturaPdf, shoracrystal, sfechaentrega, sfechafactura, sfechaprogramada, rsfechadepago, rsfechanotaCredito, rsmetodopago, rsnombrebanco, rsobservacionestrue,
                    rsreferenciadesglose, rssaldoactualdes, rstipodesglose, rsreferencia, rsvencimiento, rsimporteproveedordesglose, rsimportesolicitud, rsimportecompra, rstitulo,
                    rsresumen, rsnombre, rsempresa, rsdireccion, rstelefono , rsSumaImp, Addicionales, rsEstatusSolicitud);
                    }
                }
            }

            //reporte//
            CrystalDecisions.CrystalReports.Engine.ReportDocument reporte = new CrystalDecisions.CrystalReports.Engine.ReportDocument();
            string varpdf = ResourceHelper.GetAppSetting("APL.RPTPath").ToString();
            reporte.Load(varpdf + "FinalProyectNyxSNCVfVs.rpt");
            DataSet ds = new DataSet();
            DataTable dt2 = dt.Copy();
            dt2.TableName = "DataTable1";
            ds.Tables.Add(dt2);
            reporte.SetDataSource(ds);


            string urlTimbrado = ResourceHelper.GetAppSetting("CFD.PDFFormByKey").ToString();
            string rutaxml = ResourceHelper.GetAppSetting("APL.PDFPathR").ToString();
            // The PDF is named after the invoice asked for.
            string archivopdf1 = rutaxml + "PDF" + sendFactura + ".pdf";
            // The download name equals the saved file name, so the path can be rebuilt from the
            // setting and fqns below.
            string archivopdf1Name = "PDF" + sendFactura + ".pdf";

            reporte.ExportToDisk(CrystalDecisions.Shared.ExportFormatType.PortableDocFormat, archivopdf1);
          
            reporte.Close();
            reporte.Dispose();


            string fqns = archivopdf1Name;
            // Rebuilt from APL.PDFPathR and the download name, this equals archivopdf1, the file
            // just exported.
            string pathtoupload = ResourceHelper.GetAppSetting("APL.PDFPathR").ToString() + fqns;
            System.IO.FileInfo toDownload =
                  new System.IO.FileInfo(pathtoupload);
            Response.AddHeader("Content-Disposition", "attachment; filename=" + fqns);
            Response.ContentType = "application/octet-stream";
            Response.WriteFile(toDownload.FullName);
            Response.End();

            return null;

        }


        /// <summary>
        /// Builds a statement for id over the range fecha1 to fecha2, which are passed to the
        /// queries as strings. For each purchase in range, it lists the purchase's payments and
        /// credit notes as rows with running totals. Totals are written on every row as they stand
        /// when the row is added, so rows of later purchases carry larger totals and the last rows
        /// carry the full ones. recibirhorahoy fills FechaHoy on every row.
        /// </summary>
        public ActionResult ProyectoGasparT(uint id, string fecha1, string fecha2, string recibirhorahoy)
        {
            //create datatable columnas
            DataTable dt = new DataTable();
            // The 26 columns are filled by position. In each Rows.Add, fechaDePago goes to
            // FechaDePago, sumamovimientos to SumaPagosController, chequeResta to TotalController,
            // sumacolumnapagos to PruebaSumaPagosController, rsmetodopago to MetodoPago and
            // metodopago_Desc to NombreBanco.
            dt.Columns.Add("Factura", Type.GetType("System.String"));
            dt.Columns.Add("FechaHoy", Type.GetType("System.String"));
            dt.Columns.Add("FechaEntrega", Type.GetType("System.String"));
            dt.Columns.Add("ImporteCompra", Type.GetType("System.Decimal"));
            dt.Columns.Add("Devolucion", Type.GetType("System.Decimal"));
            dt.Columns.Add("Bonificacion", Type.GetType("System.Decimal"));
            dt.Columns.Add("Pago", Type.GetType("System.String"));
            dt.Columns.Add("ObservacionesSolicitud", Type.GetType("System.String"));
            dt.Columns.Add("Referencia", Type.GetType("System.String"));
            dt.Columns.Add("Titulo", Type.GetType("System.String"));
            dt.Columns.Add("Resumen", Type.GetType("System.String"));
            dt.Columns.Add("Nombre", Type.GetType("System.String"));
            dt.Columns.Add("Empresa", Type.GetType("System.String"));
            dt.Columns.Add("Direccionn", Type.GetType("System.String"));
            dt.Columns.Add("Telefono", Type.GetType("System.String"));
            dt.Columns.Add("TipoDesglose", Type.GetType("System.String"));
            dt.Columns.Add("TotalDeCompras", Type.GetType("System.Decimal"));
            dt.Columns.Add("TotalDevolucion", Type.GetType("System.Decimal"));
            dt.Columns.Add("TotalBonificacion", Type.GetType("System.Decimal"));
            dt.Columns.Add("TotalPagos", Type.GetType("System.Decimal"));
            dt.Columns.Add("FechaDePago", Type.GetType("System.String"));
            dt.Columns.Add("SumaPagosController", Type.GetType("System.Decimal"));
            dt.Columns.Add("TotalController", Type.GetType("System.Decimal"));
            dt.Columns.Add("PruebaSumaPagosController", Type.GetType("System.Decimal"));
            dt.Columns.Add("MetodoPago", Type.GetType("System.String"));
            dt.Columns.Add("NombreBanco", Type.GetType("System.String"));

            // Some of these locals are reset per purchase, some per movement, and the totals
            // never, so the order of the assignments below decides what each row shows.
            string dsFactura = "";
            string dsFechaEntrega = "";
            DateTime dsFechaE = new DateTime();
            decimal dsImporteCompra = 0;
            decimal devolucionRand = 0;
            decimal bonificacionRand = 0;
            decimal dspago = 0;
            string dsObservacionesTrue = "";
            string dsReferenciaPdf = "";
            string rstitulo = "";
            string rsresumen = "";
            string rsnombre = "";
            string rsempresa = "";
            string rsdireccion = "";
            string rstelefono = "";
            string rsmetodopago = "";
            string rstipodesglose = "";
            string rsnotarevisada = "";
            string contpagostotales = "";
            decimal stringPago;
            stringPago = 0;

            int renglon_agregar = 0;
            string dsFechaBlanco = "";

            // importecompraRand, devolucioncantidad, bonificacioncantidad and totalColumna are
            // report-wide running totals that are never reset. sumamovimientos, sumacolumnapagos
            // and chequeResta restart for each purchase, and recorrersi marks whether the
            // purchase's first row has been written.
            decimal importecompraRand = 0;
            decimal devolucioncantidad = 0;
            decimal bonificacioncantidad = 0;
            decimal totalColumna = 0;
            int recorrersi = 0;
            decimal sumamovimientos = 0;
            decimal sumacolumnapagos = 0;
            decimal chequeResta = 0;
            DateTime fechaDePago = new DateTime();

            string metodopago_Desc = "";

            //fechas del form
            dsFechaEntrega = recibirhorahoy;
            // The heading and company texts are constant for the whole report, so they are set
            // once before the loops.
            rstitulo = "Relación de las Facturas con sus pagos correspondientes";
            rsresumen = "Facturas: ";
            rsempresa = "Comercial Ejemplo S.A. de C.V.";
            rsdireccion = "Calle Ejemplo No. 100 Col. Centro, Ciudad Ejemplo, México C.P. 00000";
            rstelefono = "Teléfono (000) 000-00-00";

            // First query: the purchases for id in the date range. Each purchase's ImporteCompra
            // is added to importecompraRand before its rows are built, so its own rows already
            // include it. Example: purchases of 1000 and 500 give TotalDeCompras 1000 on the first
            // purchase's rows and 1500 on the second's.
            ReporteGasTs genpdfmostrarcasi = DAComprobanteProveedor.ReporteGasparUno(id, fecha1, fecha2);
            int mostGeneraFact = 0;
            for (int i = 0; i < genpdfmostrarcasi.Count; i++)
            {
                importecompraRand = importecompraRand + genpdfmostrarcasi[i].ImporteCompra;

                // The name always comes from the first purchase.
                rsnombre = genpdfmostrarcasi[0].Nombre;
                mostGeneraFact = genpdfmostrarcasi[i].IdCompras;
                uint devolValuecom = Convert.ToUInt32(mostGeneraFact);
                // Second query: the movements of this purchase within the range.
                ReporteGasTTs genpdfmostrar = DAComprobanteProveedor.ReporteGasparDos(id, devolValuecom, fecha1, fecha2);

                // The per-purchase counters restart here, so the date-or-blank choice and the
                // running balance begin again for each purchase.
                renglon_agregar = 0;
                recorrersi = 0;
                sumamovimientos = 0;
                sumacolumnapagos = 0;
                chequeResta = 0;

                // A purchase with no movements in range adds no rows, though its ImporteCompra is
                // already counted in importecompraRand.
                for (int ii = 0; ii < genpdfmostrar.Count; ii++)
                {
                    // Invoice number, delivery date and purchase amount always come from the first
                    // movement, so all rows of a purchase share them.
                    dsFactura = genpdfmostrar[0].FacturaPdf;
                    dsFechaE = genpdfmostrar[0].FechaEntrega;
                    dsImporteCompra = genpdfmostrar[0].ImporteCompra;

                    rsmetodopago = genpdfmostrar[ii].MetodoPago;
                    fechaDePago = genpdfmostrar[ii].FechaDePago;

                    // sumacolumnapagos adds every movement's Pago, credit notes included, and
                    // chequeResta is the purchase amount minus that sum. Example: ImporteCompra
                    // 1000 with payments of 300 and then 200 gives chequeResta 700 on the first
                    // row and 500 on the second.
                    sumacolumnapagos = sumacolumnapagos + genpdfmostrar[ii].Pago;
                    chequeResta = dsImporteCompra - sumacolumnapagos;

                    metodopago_Desc = genpdfmostrar[ii].MetodoPagoDes;

                    // This is an exact, case-sensitive test, and the else-if below is its
                    // complement, so each movement takes exactly one of the two branches.
                    if (rsmetodopago == "Nota de Credito")
                    {
                        int rsidcompra2 = genpdfmostrar[ii].IdCompras;
                        // Id is already uint. IdCompras and IdSSol are converted, and a negative
                        // value makes Convert.ToUInt32 throw.
                        uint rsidsolicitud2 = genpdfmostrar[ii].Id;
                        int rsIdssol = genpdfmostrar[ii].IdSSol;
                        uint devolValuecom2 = rsidsolicitud2;
                        uint devolValuecom3 = Convert.ToUInt32(rsIdssol);
                        uint devolValuecom4 = Convert.ToUInt32(rsidcompra2);

                        // Third query: the detail of this credit note, keyed by id, purchase, Id
                        // and IdSSol plus the date range.
                        ReporteGasTTs genpdfmostrarnotas1 = DAComprobanteProveedor.ReporteGasparTres(id, devolValuecom4, devolValuecom2, devolValuecom3, fecha1, fecha2);
                        // Only a lookup that returns exactly one row produces output. With zero or
                        // several detail rows this movement adds no row, although its Pago is
                        // already in sumacolumnapagos.
                        if (genpdfmostrarnotas1.Count == 1)
                        {
                            //for de notas
                            for (int y = 0; y < genpdfmostrarnotas1.Count; y++)
                            {
                                rstipodesglose = genpdfmostrarnotas1[y].Tipodesglose;
                                if (rsnotarevisada == "")
                                {
                                    rsnotarevisada = "no";
                                }

                                // The breakdown type decides where the amount goes. Bonificaciones
                                // fill Bonificacion and its total, the two devolution types fill
                                // Devolucion and its total, and both also add to sumamovimientos.
                                // Any other type adds to no total.
                                if (rstipodesglose == "Otros / Bonificaciones")
                                {
                                    bonificacionRand = genpdfmostrarnotas1[y].Bonificacion;
                                    devolucionRand = 0;

                                    //sumabonificacion
                                    bonificacioncantidad = bonificacioncantidad + genpdfmostrarnotas1[y].Bonificacion;
                                    sumamovimientos = sumamovimientos + bonificacionRand;
                                }
                                else if (rstipodesglose == "Servicio / Devolución" || rstipodesglose == "Compras / Devoluciones")
                                {
                                    devolucionRand = genpdfmostrarnotas1[y].Devolucion;
                                    bonificacionRand = 0;

                                    //sumacantidaddevolucion
                                    devolucioncantidad = devolucioncantidad + genpdfmostrarnotas1[y].Devolucion;
                                    sumamovimientos = sumamovimientos + devolucionRand;
                                }

                                // A note row's observations and reference come from the note
                                // detail, not from the movement.
                                dsObservacionesTrue = genpdfmostrarnotas1[y].ObservacionesTrue;
                                dsReferenciaPdf = genpdfmostrarnotas1[y].Referenciapdf;

                                //paso 2 nota de credito
                                if (genpdfmostrar.Count == 1)
                                {
                                    stringPago = genpdfmostrar[0].Pago;

                                    contpagostotales = Convert.ToString(stringPago);
                                    contpagostotales = "0";


                                    // A purchase with a single movement gives one row that shows
                                    // the delivery date, with "0" in the Pago column; the note
                                    // amount sits in Devolucion or Bonificacion.
                                    dt.Rows.Add(dsFactura, dsFechaEntrega, dsFechaE, dsImporteCompra, devolucionRand, bonificacionRand, contpagostotales, dsObservacionesTrue,
                                              dsReferenciaPdf, rstitulo, rsresumen, rsnombre, rsempresa, rsdireccion, rstelefono, rstipodesglose,
                                              importecompraRand, devolucioncantidad, bonificacioncantidad, totalColumna, fechaDePago, sumamovimientos, chequeResta, sumacolumnapagos, rsmetodopago, metodopago_Desc);
                                }
                                else if (genpdfmostrar.Count > 1)
                                {
                                    // With several movements, only the purchase's first written
                                    // row, whether note or payment, shows the delivery date.
                                    // recorrersi is shared with the payment branch below, and
                                    // later rows get an empty date.
                                    if (recorrersi != 0)
                                    {
                                        dsFechaBlanco = "";
                                        contpagostotales = "0";

                                        dt.Rows.Add(dsFactura, dsFechaEntrega, dsFechaBlanco, dsImporteCompra, devolucionRand, bonificacionRand,
                                             contpagostotales, dsObservacionesTrue,
                                             dsReferenciaPdf, rstitulo, rsresumen, rsnombre, rsempresa, rsdireccion, rstelefono, rstipodesglose,
                                             importecompraRand, devolucioncantidad, bonificacioncantidad, totalColumna, fechaDePago, sumamovimientos, chequeResta, sumacolumnapagos, rsmetodopago, metodopago_Desc);

                                        renglon_agregar = renglon_agregar + 1;
                                    }
                                    else if (recorrersi == 0)
                                    {
                                        contpagostotales = "0";

                                        dt.Rows.Add(dsFactura, dsFechaEntrega, dsFechaE, dsImporteCompra, devolucionRand, bonificacionRand,
                                            contpagostotales, dsObservacionesTrue,
                                            dsReferenciaPdf, rstitulo, rsresumen, rsnombre, rsempresa, rsdireccion, rstelefono, rstipodesglose,
                                            importecompraRand, devolucioncantidad, bonificacioncantidad, totalColumna, fechaDePago, sumamovimientos, chequeResta, sumacolumnapagos, rsmetodopago, metodopago_Desc);

                                        // recorrersi is advanced only in the first-row branches,
                                        // so it never goes above 1.
                                        recorrersi = recorrersi + 1;
                                    }
                                }
                            }
                        }
                    }
                    //fin if nota de credito actual
                    else if (rsmetodopago != "Nota de Credito")
                    {
                        // A payment's amount goes into totalColumna (report-wide), into
                        // sumamovimientos (this purchase) and, as text, into the Pago column.
                        dspago = genpdfmostrar[ii].Pago;
                        totalColumna = totalColumna + genpdfmostrar[ii].Pago;
                        sumamovimientos = sumamovimientos + dspago;

                        // The note-only fields are cleared so a payment row shows nothing left
                        // over from an earlier note row; the reference comes from the payment
                        // itself.
                        bonificacionRand = 0;
                        devolucionRand = 0;
                        rstipodesglose = "";
                        dsObservacionesTrue = "";
                        dsReferenciaPdf = genpdfmostrar[ii].Referenciapdf;
                        contpagostotales = Convert.ToString(dspago);


                        // Same date rule as for notes: with several movements the first written
                        // row keeps the delivery date and later rows get an empty one, while a
                        // single movement always shows it.
                        if (genpdfmostrar.Count > 1)
                        {
                            if (recorrersi == 0)
                            {
                                dt.Rows.Add(dsFactura, dsFechaEntrega, dsFechaE, dsImporteCompra, devolucionRand, bonificacionRand, contpagostotales, dsObservacionesTrue,
                          dsReferenciaPdf, rstitulo, rsresumen, rsnombre, rsempresa, rsdireccion, rstelefono, rstipodesglose,
                          importecompraRand, devolucioncantidad, bonificacioncantidad, totalColumna, fechaDePago, sumamovimientos, chequeResta, sumacolumnapagos, rsmetodopago, metodopago_Desc);
                                recorrersi = recorrersi + 1;
                            }
                            else if (recorrersi != 0)
                            {
                                dsFechaBlanco = "";

                                dt.Rows.Add(dsFactura, dsFechaEntrega, dsFechaBlanco, dsImporteCompra, devolucionRand, bonificacionRand,
                              contpagostotales, dsObservacionesTrue,
                              dsReferenciaPdf, rstitulo, rsresumen, rsnombre, rsempresa, rsdireccion, rstelefono, rstipodesglose,
                              importecompraRand, devolucioncantidad, bonificacioncantidad, totalColumna, fechaDePago, sumamovimientos, chequeResta, sumacolumnapagos, rsmetodopago, metodopago_Desc);
                            }
                        }
                        else if (genpdfmostrar.Count == 1)
                        {
                            dt.Rows.Add(dsFactura, dsFechaEntrega, dsFechaE, dsImporteCompra, devolucionRand, bonificacionRand, contpagostotales, dsObservacionesTrue,
                          dsReferenciaPdf, rstitulo, rsresumen, rsnombre, rsempresa, rsdireccion, rstelefono, rstipodesglose,
                          importecompraRand, devolucioncantidad, bonificacioncantidad, totalColumna, fechaDePago, sumamovimientos, chequeResta, sumacolumnapagos, rsmetodopago, metodopago_Desc);
                        }

                    }

                }

            }



            //reporte//
            CrystalDecisions.CrystalReports.Engine.ReportDocument reporte = new CrystalDecisions.CrystalReports.Engine.ReportDocument();
            // This action binds ProyectoGasTReporte.rpt, whose DataTable1 matches the 26 columns
            // above.
            string varpdf = ResourceHelper.GetAppSetting("APL.RPTPath").ToString();
            reporte.Load(varpdf + "ProyectoGasTReporte.rpt");
            DataSet ds = new DataSet();
            DataTable dt2 = dt.Copy();
            dt2.TableName = "DataTable1";
            ds.Tables.Add(dt2);
            reporte.SetDataSource(ds);


            string urlTimbrado = ResourceHelper.GetAppSetting("CFD.PDFFormByKey").ToString();
            string rutaxml = ResourceHelper.GetAppSetting("APL.PDFPathR").ToString();
            // Same per-request file naming as ProyectGenFacts, with a fixed download name.
            var guid = Guid.NewGuid();
            string archivopdf1 = rutaxml + "PDFReporte_Pagos_A_Proveedor" + guid + ".pdf";
            string archivopdf1Name = "PDFReporte_Pagos_A_Proveedor.pdf";
            reporte.ExportToDisk(CrystalDecisions.Shared.ExportFormatType.PortableDocFormat, archivopdf1);
            reporte.Close();
            reporte.Dispose();




            string fqns = archivopdf1Name;
            string pathtoupload = archivopdf1;
            System.IO.FileInfo toDownload =
                  new System.IO.FileInfo(pathtoupload);
            // Same attachment response as the other reports.
            Response.AddHeader("Content-Disposition", "attachment; filename=" + fqns);
            Response.ContentType = "application/octet-stream";
            Response.WriteFile(toDownload.FullName);
            Response.End();

            return null;

        }

        /// <summary>
        /// A second layout of the statement for id and the range fecha1 to fecha2, bound to
        /// ProyectoGasT.rpt with 20 columns. Totals are written only on rows of the last purchase,
        /// and a purchase's repeated invoice number, amount and date are blanked after its first
        /// row. It exports to APL.PDFPath rather than APL.PDFPathR.
        /// </summary>
        public ActionResult ProyectoGasparTOld(uint id, string fecha1, string fecha2, string recibirhorahoy)
        {
            //create datatable columnas
            DataTable dt = new DataTable();
            // These 20 columns are filled by position. AgregarFila fills either all 20 or only the
            // first 16, so the last four stay empty on most rows.
            dt.Columns.Add("Factura", Type.GetType("System.String"));
            dt.Columns.Add("FechaHoy", Type.GetType("System.String"));
            dt.Columns.Add("FechaEntrega", Type.GetType("System.String"));
            dt.Columns.Add("ImporteCompra", Type.GetType("System.Decimal"));
            dt.Columns.Add("Devolucion", Type.GetType("System.Decimal"));
            dt.Columns.Add("Bonificacion", Type.GetType("System.Decimal"));
            dt.Columns.Add("Pago", Type.GetType("System.String"));
            dt.Columns.Add("ObservacionesSolicitud", Type.GetType("System.String"));
            dt.Columns.Add("Referencia", Type.GetType("System.String"));
            dt.Columns.Add("Titulo", Type.GetType("System.String"));
            dt.Columns.Add("Resumen", Type.GetType("System.String"));
            dt.Columns.Add("Nombre", Type.GetType("System.String"));
            dt.Columns.Add("Empresa", Type.GetType("System.String"));
            dt.Columns.Add("Direccionn", Type.GetType("System.String"));
            dt.Columns.Add("Telefono", Type.GetType("System.String"));
            dt.Columns.Add("TipoDesglose", Type.GetType("System.String"));
            dt.Columns.Add("TotalDeCompras", Type.GetType("System.Decimal"));
            dt.Columns.Add("TotalDevolucion", Type.GetType("System.Decimal"));
            dt.Columns.Add("TotalBonificacion", Type.GetType("System.Decimal"));
            dt.Columns.Add("TotalPagos", Type.GetType("System.Decimal"));

            string dsFactura = "";
            string dsFechaEntrega = "";
            DateTime dsFechaE = new DateTime();
            decimal dsImporteCompra = 0;
            decimal devolucionRand = 0;
            decimal bonificacionRand = 0;
            decimal dspago = 0;
            string dsObservacionesTrue = "";
            string dsReferenciaPdf = "";
            string rstitulo = "";
            string rsresumen = "";
            string rsnombre = "";
            string rsempresa = "";
            string rsdireccion = "";
            string rstelefono = "";
            string rsmetodopago = "";
            string rstipodesglose = "";
            // rsnotacredito becomes "si" once a credit note with detail rows is processed, and the
            // payment rows of that purchase written after that point are skipped. estatusDev
            // counts payments in a multi-movement purchase, and estatuscompra marks that a
            // single-detail note row was written.
            string rsnotacredito = "";
            string rsnotarevisada = "";
            string contpagostotales = "";
            decimal stringPago;
            stringPago = 0;

            int estatusDev = 0;
            int estatuscompra = 0;
            string dsFechaBlanco = "";

            decimal importecompraRand = 0;
            decimal devolucioncantidad = 0;
            decimal bonificacioncantidad = 0;
            decimal totalColumna = 0;
            // chequeofactura starts at 1 and is advanced at the end of each pass, so it equals i +
            // 1 during pass i.
            int chequeofactura = 1;


            //fechas del form
            dsFechaEntrega = recibirhorahoy;
            rstitulo = "Relación de las Facturas con sus pagos correspondientes";
            rsresumen = "Facturas: ";
            rsempresa = "Comercial Ejemplo S.A. de C.V.";
            rsdireccion = "Calle Ejemplo No. 100 Col. Centro, Ciudad Ejemplo, México C.P. 00000";
            rstelefono = "Teléfono (000) 000-00-00";

            ReporteGasTs genpdfmostrarcasi = DAComprobanteProveedor.ReporteGasparUno(id, fecha1, fecha2);
            int mostGeneraFact = 0;

            //solo la ultima compra lleva los totales
            void AgregarFila(object fechaEntrega)
            {
                // This is true only during the last purchase's pass. Example: with three
                // purchases, only rows added while chequeofactura is 3 get TotalDeCompras,
                // TotalDevolucion, TotalBonificacion and TotalPagos, holding their running values
                // at that moment. As a local function it reads the outer locals at each call, so
                // callers set the row values before calling it.
                if (chequeofactura == genpdfmostrarcasi.Count)
                {
                    dt.Rows.Add(dsFactura, dsFechaEntrega, fechaEntrega, dsImporteCompra, devolucionRand, bonificacionRand, contpagostotales, dsObservacionesTrue,
                        dsReferenciaPdf, rstitulo, rsresumen, rsnombre, rsempresa, rsdireccion, rstelefono, rstipodesglose,
                        importecompraRand, devolucioncantidad, bonificacioncantidad, totalColumna);
                }
                else
                {
                    dt.Rows.Add(dsFactura, dsFechaEntrega, fechaEntrega, dsImporteCompra, devolucionRand, bonificacionRand, contpagostotales, dsObservacionesTrue,
                        dsReferenciaPdf, rstitulo, rsresumen, rsnombre, rsempresa, rsdireccion, rstelefono, rstipodesglose);
                }
            }

            for (int i = 0; i < genpdfmostrarcasi.Count; i++)
            {
                importecompraRand = importecompraRand + genpdfmostrarcasi[i].ImporteCompra;

                // chequeofactura equals i + 1 here, so this test holds for every purchase in the
                // loop.
                if (chequeofactura <= genpdfmostrarcasi.Count)
                {
                    rsnombre = genpdfmostrarcasi[0].Nombre;
                    mostGeneraFact = genpdfmostrarcasi[i].IdCompras;
                    uint devolValuecom = Convert.ToUInt32(mostGeneraFact);
                    ReporteGasTTs genpdfmostrar = DAComprobanteProveedor.ReporteGasparDos(id, devolValuecom, fecha1, fecha2);

                    // The per-purchase flags restart here, so blanking and the note marker apply
                    // within one purchase only.
                    rsnotacredito = "";
                    estatusDev = 0;
                    estatuscompra = 0;

                    // A purchase with no movements adds no rows, though its ImporteCompra is
                    // already in importecompraRand.
                    for (int ii = 0; ii < genpdfmostrar.Count; ii++)
                    {
                        // These are reset from the first movement on every pass, which also undoes
                        // any blanking done for the previous row.
                        dsFactura = genpdfmostrar[0].FacturaPdf;
                        dsFechaE = genpdfmostrar[0].FechaEntrega;
                        dsImporteCompra = genpdfmostrar[0].ImporteCompra;
                        rsmetodopago = genpdfmostrar[ii].MetodoPago;
                        if (rsmetodopago == "Nota de Credito")
                        {
                            int rsidcompra2 = genpdfmostrar[ii].IdCompras;
                            uint rsidsolicitud2 = genpdfmostrar[ii].Id;
                            int rsIdssol = genpdfmostrar[ii].IdSSol;
                            uint devolValuecom2 = rsidsolicitud2;
                            uint devolValuecom3 = Convert.ToUInt32(rsIdssol);
                            uint devolValuecom4 = Convert.ToUInt32(rsidcompra2);

                            // Cleared for each note movement, so the marker reflects the most
                            // recent note lookup.
                            rsnotacredito = "";


                            ReporteGasTTs genpdfmostrarnotas1 = DAComprobanteProveedor.ReporteGasparTres(id, devolValuecom4, devolValuecom2, devolValuecom3, fecha1, fecha2);
                            // With several detail rows, each one adds a row showing the delivery
                            // date and an empty Pago, and the bonificación and devolución totals
                            // accumulate by breakdown type.
                            if (genpdfmostrarnotas1.Count > 1)
                            {
                                //for de notas
                                for (int y = 0; y < genpdfmostrarnotas1.Count; y++)
                                {
                                    rstipodesglose = genpdfmostrarnotas1[y].Tipodesglose;
                                    rsnotacredito = "si";
                                    if (rsnotarevisada == "")
                                    {
                                        rsnotarevisada = "no";
                                    }

                                    if (rstipodesglose == "Otros / Bonificaciones")
                                    {
                                        bonificacionRand = genpdfmostrarnotas1[y].Bonificacion;
                                        devolucionRand = 0;

                                        //sumabonificacion
                                        bonificacioncantidad = bonificacioncantidad + genpdfmostrarnotas1[y].Bonificacion;
                                    }
                                    else if (rstipodesglose == "Servicio / Devolución" || rstipodesglose == "Compras / Devoluciones")
                                    {
                                        devolucionRand = genpdfmostrarnotas1[y].Devolucion;
                                        bonificacionRand = 0;

                                        //sumacantidaddevolucion
                                        devolucioncantidad = devolucioncantidad + genpdfmostrarnotas1[y].Devolucion;
                                    }

                                    dsObservacionesTrue = genpdfmostrarnotas1[y].ObservacionesTrue;
                                    dsReferenciaPdf = genpdfmostrarnotas1[y].Referenciapdf;
                                    dspago = 0;

                                    stringPago = genpdfmostrar[0].Pago;

                                    contpagostotales = Convert.ToString(stringPago);
                                    contpagostotales = "";

                                    AgregarFila(dsFechaE);
                                }
                            }
                            else if (genpdfmostrarnotas1.Count == 1)
                            {
                                for (int yy = 0; yy < genpdfmostrarnotas1.Count; yy++)
                                {
                                    rstipodesglose = genpdfmostrarnotas1[yy].Tipodesglose;
                                    rsnotacredito = "si";
                                    if (rsnotarevisada == "")
                                    {
                                        rsnotarevisada = "no";
                                    }

                                    if (rstipodesglose == "Otros / Bonificaciones")
                                    {
                                        bonificacionRand = genpdfmostrarnotas1[yy].Bonificacion;
                                        devolucionRand = 0;

                                        //sumabonificacion
                                        bonificacioncantidad = bonificacioncantidad + genpdfmostrarnotas1[yy].Bonificacion;
                                    }
                                    else if (rstipodesglose == "Servicio / Devolución" || rstipodesglose == "Compras / Devoluciones")
                                    {
                                        devolucionRand = genpdfmostrarnotas1[yy].Devolucion;
                                        bonificacionRand = 0;

                                        //sumacantidaddevolucion
                                        devolucioncantidad = devolucioncantidad + genpdfmostrarnotas1[yy].Devolucion;
                                    }

                                    dsObservacionesTrue = genpdfmostrarnotas1[yy].ObservacionesTrue;
                                    dsReferenciaPdf = genpdfmostrarnotas1[yy].Referenciapdf;

                                    //paso 2 nota de credito
                                    if (rsnotacredito == "si")
                                    {
                                        // Scans all movements of the purchase and keeps the text
                                        // of the last non-note Pago in contpagostotales. That
                                        // value survives only when the purchase has several
                                        // movements; with one movement it is blanked just below.
                                        for (int uu = 0; uu < genpdfmostrar.Count; uu++)
                                        {
                                            if (genpdfmostrar[uu].MetodoPago != "Nota de Credito")
                                            {
                                                stringPago = genpdfmostrar[uu].Pago;

                                                contpagostotales = Convert.ToString(stringPago);
                                            }
                                        }
                                    }

                                    if (genpdfmostrar.Count == 1)
                                    {
                                        stringPago = genpdfmostrar[0].Pago;

                                        contpagostotales = Convert.ToString(stringPago);
                                        contpagostotales = "";

                                        AgregarFila(dsFechaE);
                                    }
                                    else if (genpdfmostrar.Count > 1)
                                    {
                                        // With several movements, the first note row keeps
                                        // invoice, amount and date, and later note rows of the
                                        // purchase get them blanked. The blanks last until the
                                        // next movement resets them from item 0.
                                        if (estatuscompra == 0)
                                        {
                                            AgregarFila(dsFechaE);

                                            estatuscompra++;
                                        }
                                        else if (estatuscompra != 0)
                                        {
                                            dsFactura = "";
                                            dsFechaBlanco = "";
                                            dsImporteCompra = 0;
                                            AgregarFila(dsFechaBlanco);
                                        }
                                    }
                                }
                            }
                        }
                        //fin if nota de credito actual
                        else
                        {
                            //no es nota de credito
                            if (genpdfmostrar.Count > 1)
                            {
                                // A payment in a purchase with several movements: its amount goes
                                // to totalColumna and, as text, to the Pago column.
                                dspago = genpdfmostrar[ii].Pago;
                                totalColumna = totalColumna + genpdfmostrar[ii].Pago;

                                devolucionRand = 0;
                                bonificacionRand = 0;
                                rstipodesglose = "";
                                dsObservacionesTrue = "";
                                dsReferenciaPdf = "";
                                contpagostotales = Convert.ToString(dspago);

                                //espacio en blanco importecompra 
                                //y pago
                                if (genpdfmostrar[0].ImporteCompra == genpdfmostrar[ii].ImporteCompra)
                                {
                                    if (estatusDev == 0)
                                    {
                                        dsImporteCompra = genpdfmostrar[0].ImporteCompra;
                                    }
                                    else if (estatusDev != 0)
                                    {
                                        dsImporteCompra = 0;
                                        dsFactura = "";
                                        dsFechaBlanco = dsFechaE.ToString();
                                        dsFechaBlanco = "";

                                    }
                                }

                                // A payment row is skipped once a credit note with detail rows has
                                // been processed earlier in this purchase; its amount is already
                                // in totalColumna either way.
                                if (rsnotacredito != "si")
                                {
                                    if (estatusDev == 0)
                                    {
                                        AgregarFila(dsFechaE);
                                    }
                                    else if (estatusDev != 0)
                                    {
                                        AgregarFila(dsFechaBlanco);
                                    }
                                }
                                // This counts even when the row was skipped, so blanking still
                                // starts from the second payment.
                                estatusDev++;
                            }
                            else if (genpdfmostrar.Count == 1)
                            {
                                // In a single-movement purchase, rsnotacredito is still empty (it
                                // was reset for the purchase and this is its only movement), so
                                // this payment row is always written with the delivery date.
                                dspago = genpdfmostrar[ii].Pago;
                                totalColumna = totalColumna + genpdfmostrar[ii].Pago;

                                devolucionRand = 0;
                                bonificacionRand = 0;
                                rstipodesglose = "";
                                dsObservacionesTrue = "";
                                dsReferenciaPdf = "";
                                contpagostotales = Convert.ToString(dspago);

                                if (rsnotacredito != "si")
                                {
                                    AgregarFila(dsFechaE);
                                }
                            }

                        }

                    }

                }

                // Advanced for every purchase, so AgregarFila's last-purchase test lines up with
                // the final pass.
                chequeofactura++;
            }



            //reporte//
            CrystalDecisions.CrystalReports.Engine.ReportDocument reporte = new CrystalDecisions.CrystalReports.Engine.ReportDocument();
            string varpdf = ResourceHelper.GetAppSetting("APL.RPTPath").ToString();
            // Binds ProyectoGasT.rpt, the layout whose DataTable1 matches the 20 columns above.
            reporte.Load(varpdf + "ProyectoGasT.rpt");
            DataSet ds = new DataSet();
            DataTable dt2 = dt.Copy();
            dt2.TableName = "DataTable1";
            ds.Tables.Add(dt2);
            reporte.SetDataSource(ds);


            string urlTimbrado = ResourceHelper.GetAppSetting("CFD.PDFFormByKey").ToString();
            // This action exports to APL.PDFPath, while the other report actions use APL.PDFPathR.
            string rutaxml = ResourceHelper.GetAppSetting("APL.PDFPath").ToString();
            var guid = Guid.NewGuid();
            string archivopdf1 = rutaxml + "PDFReporte_Pagos_A_Proveedor" + guid + ".pdf";
            string archivopdf1Name = "PDFReporte_Pagos_A_Proveedor.pdf";
            reporte.ExportToDisk(CrystalDecisions.Shared.ExportFormatType.PortableDocFormat, archivopdf1);
            reporte.Close();
            reporte.Dispose();




            string fqns = archivopdf1Name;
            string pathtoupload = archivopdf1;
            System.IO.FileInfo toDownload =
                  new System.IO.FileInfo(pathtoupload);
            Response.AddHeader("Content-Disposition", "attachment; filename=" + fqns);
            Response.ContentType = "application/octet-stream";
            // Sends the file just exported under the fixed download name.
            Response.WriteFile(toDownload.FullName);
            Response.End();

            return null;

        }


    }
}
