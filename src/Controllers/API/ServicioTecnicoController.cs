/*
 * Exposes technical-service operations over Web API: workshops, service orders, their follow-ups,
 * exchange letters and credit notes. Each action unpacks its arguments or options model, calls
 * static BMServicioTecnico methods and returns their entity directly, so the controller keeps no
 * state between requests. The cancel, process and finalize actions reload the order with
 * ObtenerOrdenServicio after the change, so the caller receives the stored state rather than what
 * it sent. One action builds an Excel workbook of orders with EPPlus and streams it straight into
 * the current HTTP response.
 */
using Nyx.DataLibrary;

using Telnotra.Security;
using Telnotra.Web.Helpers;

using Nyx.Entities;
using Nyx.Models;
using System.Web.Http.Results;
using System.Web.Http;
using OfficeOpenXml.Table;
using System;
using OfficeOpenXml;


namespace Nyx.Controllers.API
{
    /// <summary>
    /// The authorization attribute on the class applies to every action below, so no action adds
    /// its own check.
    /// </summary>
    [TelnotraAuthorizeAPI]
    public class ServicioTecnicoController : System.Web.Http.ApiController
    {

        [HttpGet]
        [ActionName("ObtenerTaller")]
        public Taller ObtenerTaller(uint id)
        {
            return BMServicioTecnico.ObtenerTaller(id);
        }

        /// <summary>
        /// Status, page and page size pass straight through, with no defaults or range checks
        /// applied here.
        /// </summary>
        [HttpGet]
        [ActionName("ObtenerTalleres")]
        public Talleres ObtenerTalleres(Status status, uint pagina, uint registros)
        {
            return BMServicioTecnico.ObtenerTalleres(status, pagina, registros);
        }


        /// <summary>
        /// Gathers in one response the lookup data the orders module needs: active workshops (with
        /// page and record count both 0), active branches and active branches per staff member.
        /// </summary>
        [HttpGet]
        [ActionName("ObtenerInfoOrdenesServicio")]
        public InfoModuloOrdenesServicioModel ObtenerInfoOrdenesServicio()
        {
            return new InfoModuloOrdenesServicioModel()
            {
                Talleres = BMServicioTecnico.ObtenerTalleres(Status.Activo, 0, 0),
                Sucursales = BMSucursales.ObtenerSucursales(Status.Activo),
                SucursalesPersonal = BMSucursales.ObtenerSucursalesPorPersonalCompleta(Status.Activo)
            };
        }


        [HttpGet]
        [ActionName("ObtenerOrdenServicio")]
        public OrdenServicio ObtenerOrdenServicio(uint id)
        {
            return BMServicioTecnico.ObtenerOrdenServicio(id);
        }
        /// <summary>
        /// Combines an order with its follow-ups. The follow-up query gets DateTime.MinValue for
        /// both dates and 0 for page and records, so only the order id varies between calls.
        /// </summary>
        [HttpGet]
        [ActionName("ObtenerInfoOrdenServicio")]
        public InfoOrdenServicioModel ObtenerInfoOrdenServicio(uint id)
        {
            return new InfoOrdenServicioModel()
            {
                Servicio = BMServicioTecnico.ObtenerOrdenServicio(id),
                Seguimientos = BMServicioTecnico.ObtenerSeguimientos(id, DateTime.MinValue, DateTime.MinValue, 0, 0)
            };
        }

        /// <summary>
        /// The filters arrive in the request body as a model. Every field is forwarded by position,
        /// so the argument order must match the data-layer signature.
        /// </summary>
        [HttpPost]
        [ActionName("ObtenerOrdenesServicio")]
        public OrdenesServicio ObtenerOrdenesServicio(OrdenesServicioModel opciones)
        {
            return BMServicioTecnico.ObtenerOrdenesServicio(opciones.FechaInicial, opciones.FechaFinal, opciones.Origen, opciones.IdSucursal, opciones.IdAlmacen, opciones.IdTaller, opciones.Status, opciones.Pagina, opciones.Registros);
        }

        /// <summary>
        /// With no ActionName attribute this action is routed by its method name. It runs the same
        /// query as ObtenerOrdenesServicio and also forwards Pagina and Registros, so the export
        /// follows whatever paging the options carry.
        /// </summary>
        [HttpPost]
        public IHttpActionResult ObtenerOrdenesServicioExcell2(OrdenesServicioModel opciones)
        {

            OrdenesServicio lista = BMServicioTecnico.ObtenerOrdenesServicio(opciones.FechaInicial, opciones.FechaFinal, opciones.Origen, opciones.IdSucursal, opciones.IdAlmacen, opciones.IdTaller, opciones.Status, opciones.Pagina, opciones.Registros);


            // The package is built in memory. Its bytes are copied out with GetAsByteArray before
            // the using block disposes it.
            using (ExcelPackage excel = new ExcelPackage())
            {



                excel.Workbook.Properties.Author = "Reportes";
                excel.Workbook.Properties.Title = " Exportación Seguimientos";
                // The sheet is added as "rec" and then renamed to "Rec".
                var hoja_reporte = excel.Workbook.Worksheets.Add("rec");
                hoja_reporte.Name = "Rec";

                // Row 1 holds a title merged across columns 1 to 10, with a cell comment. Row 2 is
                // left blank as a gap before the header row.
                hoja_reporte.Cells[1, 1].Value = "LISTADO SEGUIMIENTOS ";
                hoja_reporte.Cells[1, 1, 1, 10].Merge = true;
                hoja_reporte.Cells[1, 1].AddComment("Listado de Seguimientos", "");



                // columna++ writes to the current column and then advances it, so the 26 header
                // labels fill columns 1 to 26 of row 3. The data loop must write the same fields
                // in the same order, and the table range below hard-codes 26 columns. Adding or
                // removing a column means changing all three places.
                int fila = 3;
                int columna = 1;
                //objeto/campos que deseas visualizar en excel
                hoja_reporte.Cells[fila, columna++].Value = "ID";
                hoja_reporte.Cells[fila, columna++].Value = "CARTA CAMBIO";
                hoja_reporte.Cells[fila, columna++].Value = "CLIENTE";
                hoja_reporte.Cells[fila, columna++].Value = "COMPONENTES";
                hoja_reporte.Cells[fila, columna++].Value = "DESCRIPCION ARTICULO";
                hoja_reporte.Cells[fila, columna++].Value = "FACTURA";
                hoja_reporte.Cells[fila, columna++].Value = "FECHA";
                hoja_reporte.Cells[fila, columna++].Value = "FOLIO DEVOLUCION";
                hoja_reporte.Cells[fila, columna++].Value = "FOLIO COMPROBANTE";
                hoja_reporte.Cells[fila, columna++].Value = "GRAVEDAD";
                hoja_reporte.Cells[fila, columna++].Value = "NOMBRE CLIENTE";
                hoja_reporte.Cells[fila, columna++].Value = "OBSERVACIONES";
                hoja_reporte.Cells[fila, columna++].Value = "ORDEN SERV TALLER";
                hoja_reporte.Cells[fila, columna++].Value = "REPORTA";
                hoja_reporte.Cells[fila, columna++].Value = "SERIE";
                hoja_reporte.Cells[fila, columna++].Value = "SERIE COMPROBANTE";
                hoja_reporte.Cells[fila, columna++].Value = "VENTA";
                hoja_reporte.Cells[fila, columna++].Value = "SINTOMA";
                hoja_reporte.Cells[fila, columna++].Value = "ORIGEN";
                hoja_reporte.Cells[fila, columna++].Value = "PEDIDO NEGATIVO";
                hoja_reporte.Cells[fila, columna++].Value = "SUCURSAL";
                hoja_reporte.Cells[fila, columna++].Value = "ALMACEN";
                hoja_reporte.Cells[fila, columna++].Value = "TALLER";
                hoja_reporte.Cells[fila, columna++].Value = "ARTICULO";
                hoja_reporte.Cells[fila, columna++].Value = "FECHA FINALIZACION";
                hoja_reporte.Cells[fila, columna++].Value = "STATUS";




                // Data starts on row 4, directly under the headers.
                fila = 4; //informacion de filas

                foreach (var item in lista)
                {
                    // Each order starts again at column 1, so every row lines up with the header
                    // labels.
                    columna = 1;
                    hoja_reporte.Cells[fila, columna++].Value = item.Id;

                    hoja_reporte.Cells[fila, columna++].Value = item.CartaCambio;

                    hoja_reporte.Cells[fila, columna++].Value = item.Cliente;

                    hoja_reporte.Cells[fila, columna++].Value = item.Componentes;

                    hoja_reporte.Cells[fila, columna++].Value = item.DescripcionArticulo;

                    hoja_reporte.Cells[fila, columna++].Value = item.Factura;

                    hoja_reporte.Cells[fila, columna++].Value = item.Fecha;

                    hoja_reporte.Cells[fila, columna++].Value = item.Foldevolucion;

                    hoja_reporte.Cells[fila, columna++].Value = item.FolioComprobante;

                    hoja_reporte.Cells[fila, columna++].Value = item.Gravedad;

                    hoja_reporte.Cells[fila, columna++].Value = item.NombreCliente;

                    hoja_reporte.Cells[fila, columna++].Value = item.Observaciones;

                    hoja_reporte.Cells[fila, columna++].Value = item.OrdenServtaller;

                    hoja_reporte.Cells[fila, columna++].Value = item.Reporta;

                    hoja_reporte.Cells[fila, columna++].Value = item.Serie;

                    hoja_reporte.Cells[fila, columna++].Value = item.SerieComprobante;

                    // The VENTA, SUCURSAL, ALMACEN, TALLER and ARTICULO columns receive the raw id
                    // properties (IdVenta, IdSucursal and so on) as stored on the order.
                    hoja_reporte.Cells[fila, columna++].Value = item.IdVenta;

                    hoja_reporte.Cells[fila, columna++].Value = item.Sintoma;

                    hoja_reporte.Cells[fila, columna++].Value = item.Origen;

                    hoja_reporte.Cells[fila, columna++].Value = item.PedidoNegativo;

                    hoja_reporte.Cells[fila, columna++].Value = item.IdSucursal;

                    hoja_reporte.Cells[fila, columna++].Value = item.IdAlmacen;

                    hoja_reporte.Cells[fila, columna++].Value = item.IdTaller;

                    hoja_reporte.Cells[fila, columna++].Value = item.IdArticulo;

                    hoja_reporte.Cells[fila, columna++].Value = item.FechaFinalizacion;

                    hoja_reporte.Cells[fila, columna++].Value = item.Status;


                    // After the loop, fila points one row past the last written row. With 5
                    // orders, rows 4 to 8 are filled and fila ends at 9.
                    fila++;
                }
                // Column widths are fitted after all values are written, so both headers and data
                // are measured.
                hoja_reporte.Cells.AutoFitColumns();
                // The table spans the header row through fila - 1. With 5 orders that is rows 3 to
                // 8, columns 1 to 26; with no orders it covers row 3 alone.
                var table = hoja_reporte.Cells[3, 1, fila - 1, 26];

                // Registering the range as an Excel table named "tabla" treats row 3 as the table
                // header for the data rows beneath it.
                hoja_reporte.Tables.Add(table, "tabla");

                // Output goes through HttpContext.Current rather than a Web API result. The
                // response content is cleared, the workbook bytes are written, the attachment file
                // name and xlsx content type are set, and then the response is flushed and ended.
                System.Web.HttpContext.Current.Response.ClearContent();
                System.Web.HttpContext.Current.Response.BinaryWrite(excel.GetAsByteArray());
                System.Web.HttpContext.Current.Response.AddHeader("content-disposition", "attachment;filename=ORDERS.xlsx");
                System.Web.HttpContext.Current.Response.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                System.Web.HttpContext.Current.Response.Flush();
                System.Web.HttpContext.Current.Response.End();


            }
            // The file has already been sent through the response, so no action result is produced
            // here.
            return null;
        }

        /// <summary>
        /// Takes the same filters in the same argument order as ObtenerOrdenesServicio, but queries
        /// through the variant that includes deliveries.
        /// </summary>
        [HttpPost]
        [ActionName("ObtenerOrdenesServicioConEntregas")]
        public OrdenesServicio ObtenerOrdenesServicioConEntregas(OrdenesServicioModel opciones)
        {
            return BMServicioTecnico.ObtenerOrdenesServicioConEntregas(opciones.FechaInicial, opciones.FechaFinal, opciones.Origen, opciones.IdSucursal, opciones.IdAlmacen, opciones.IdTaller, opciones.Status, opciones.Pagina, opciones.Registros);
        }

        /// <summary>
        /// Returns the posted object itself, as the save left it, when the save reports success. On
        /// failure it returns null, so callers must treat a null result as failure.
        /// </summary>
        [HttpPost]
        [ActionName("GuardarOrdenServicio")]
        public OrdenServicio GuardarOrdenServicio(OrdenServicio registro)
        {
            if (BMServicioTecnico.GuardarOrdenServicio(registro))
                return registro;
            else
                return null;
        }

        /// <summary>
        /// On success the order is read again, so the response shows its stored state after
        /// cancellation. On failure null is returned.
        /// </summary>
        [HttpGet]
        [ActionName("CancelarOrdenServicio")]
        public OrdenServicio CancelarOrdenServicio(uint id)
        {
            if (BMServicioTecnico.CancelarOrdenServicio(id))
                return BMServicioTecnico.ObtenerOrdenServicio(id);
            else
                return null;
        }


        /// <summary>
        /// Save and process run in that order. The Id is read only after GuardarOrdenServicio
        /// succeeds, so it is whatever Id the save left on the object.
        /// </summary>
        [HttpPost]
        [ActionName("ProcesarOrdenServicio")]
        public OrdenServicio ProcesarOrdenServicio(OrdenServicio registro)
        {
            if (BMServicioTecnico.GuardarOrdenServicio(registro))
            {
                uint id = registro.Id;
                // The outcome of processing is not returned directly. The caller learns it from
                // the state of the reloaded order.
                BMServicioTecnico.ProcesarOrdenServicio(id);
                return BMServicioTecnico.ObtenerOrdenServicio(id);
            }
            else
                return null;
        }


        /// <summary>
        /// The finalization values (date, finalize flag, return, authorization, supplier and
        /// delivery branch) come from the options model. Only Servicio.Id identifies the order, so
        /// Servicio must be set.
        /// </summary>
        [HttpPost]
        [ActionName("FinalizarOrdenServicio")]
        public OrdenServicio FinalizarOrdenServicio(FinalizarServicioModel opciones)
        {
            uint id = opciones.Servicio.Id;
            // The order is reloaded and returned on the next line whatever this call did, so its
            // state shows the result.
            BMServicioTecnico.FinalizarOrdenServicio(id, opciones.Fecha, opciones.Finalizar, opciones.Devolucion, opciones.Autorizacion, opciones.IdProveedor, opciones.IdSucursalEntrega);
            return BMServicioTecnico.ObtenerOrdenServicio(id);
        }



        /// <summary>
        /// Because id is a simple type, Web API binds it from the URI even though the action is
        /// POST.
        /// </summary>
        [HttpPost]
        [ActionName("Traercartacambio2x")]
        public CartaCambio Traercartacambio2x(uint id)
        {
            return BMServicioTecnico.ObtenerCartaCambio(id);
        }


        /// <summary>
        /// Finalizes the order identified by idServicio together with the posted credit notes, then
        /// returns the reloaded order.
        /// </summary>
        [HttpPost]
        [ActionName("FinalizarOrdenServiciototal")]
        public OrdenServicio FinalizarOrdenServiciototal(FinalizarServiciototalModel opciones)
        {
            uint id = opciones.idServicio;
            BMServicioTecnico.FinalizarOrdenServiciototal(id, opciones.notasdecredito);
            return BMServicioTecnico.ObtenerOrdenServicio(id);


        }





        /// <summary>
        /// Looks up a supplier document by the series and folio pair taken from the options model.
        /// </summary>
        [HttpPost]

        [ActionName("obtenernotasdecredito")]
        public ComprobantesProveedor  obtenernotasdecredito(obtenernotasdecreditoModel opciones)

        {
            string serie = opciones.numserie;
            string folio = opciones.numfolio;
            ComprobantesProveedor cc = BMServicioTecnico.Obtenernotadecredito(serie, folio);
             return BMServicioTecnico.Obtenernotadecredito(serie, folio);

        }


        /// <summary>
        /// Uses the same options model as the series-and-folio lookup but reads only idcomprobante.
        /// </summary>
        [HttpPost]

        [ActionName("obtenernotasdecreditoservicio")]
        public OrdenesServicioNotacredito obtenernotasdecreditoservicio(obtenernotasdecreditoModel opciones)

        {
            uint id = opciones.idcomprobante;
            OrdenesServicioNotacredito cc = BMServicioTecnico.Obtenernotadecreditoservicio(id);
            return BMServicioTecnico.Obtenernotadecreditoservicio(id);

        }




        /// <summary>
        /// Returns the exchange letter for opciones.Servicio.Id. This is the same lookup as
        /// Traercartacambio2x, but keyed through the body model, so Servicio must be set.
        /// </summary>
        [HttpPost]
        [ActionName("Obtenernotasdecredito2")]
        public CartaCambio Obtenernotasdecredito2(obtenernotasdecreditoModel opciones)
        {
            return BMServicioTecnico.ObtenerCartaCambio(opciones.Servicio.Id);
        }



        ////SEGUIMIENTO

        [HttpGet]
        [ActionName("ObtenerSeguimiento")]
        public SeguimientoServicio ObtenerSeguimiento(uint id)
        {
            return BMServicioTecnico.ObtenerSeguimiento(id);
        }

        /// <summary>
        /// Follow-ups are filtered by order id, date range and paging, all taken from the posted
        /// model.
        /// </summary>
        [HttpPost]
        [ActionName("ObtenerSeguimientos")]
        public SeguimientosServicio ObtenerSeguimientos(SeguimientoServicioModel opciones)
        {
            return BMServicioTecnico.ObtenerSeguimientos(opciones.IdOrden, opciones.FechaInicial, opciones.FechaFinal, opciones.Pagina, opciones.Registros);
        }

        /// <summary>
        /// Works like GuardarOrdenServicio: the posted follow-up comes back on success, and null on
        /// failure.
        /// </summary>
        [HttpPost]
        [ActionName("GuardarSeguimiento")]
        public SeguimientoServicio GuardarSeguimiento(SeguimientoServicio registro)
        {
            if (BMServicioTecnico.GuardarSeguimiento(registro))
                return registro;
            else
                return null;
        }


    }



}
