/*
 * Builds printable documents for purchase orders, warehouse movements, service orders, transport
 * orders, credit and layaway contracts, transfer vouchers, credit-note applications and accounting
 * policies, and hands them to the browser. Most actions load entities through DataLibrary, fill in
 * what a lookup left null, and bind the result to a Telerik report shown by the shared "Visor"
 * view. AgregarParametrosGenericos then adds branch, version and user parameters, read from the
 * session employee and the branch cookie. The credit-note and policy actions instead fill a
 * DataTable, export a Crystal Reports PDF into the APL.PDFPath folder and stream that file as an
 * attachment, and some also mail its name to recipients. FacturasTraslado and FacturasConcosto
 * look for a zero-cost transfer in a transport order before creating, stamping or re-sending its
 * voucher.
 */
using Nyx.Entities;
using Nyx.Models;
using Nyx.Reports.Almacen;
using Nyx.Reports.Compras;
using Nyx.Reports.Distribucion;
using Nyx.Reports.Ventas;
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.Mvc;
using Telerik.Reporting;
using Zeion.Data.Wrappers;
using Zeion.Helpers;
using Zeion.Security;
using OrdenTransporte = Nyx.Entities.OrdenTransporte;

namespace Nyx.Controllers
{
    /// <summary>
    /// ZeionAuthorize applies to every action of this controller, including the static helpers'
    /// callers, so each action runs under its authorization check before any report data is loaded.
    /// </summary>
    [ZeionAuthorize()]
    public class ReportesController : Controller
    {
        /// <summary>
        /// Serves the preparation page: the report definition is looked up by id only when id is
        /// non-empty, so an empty or missing id leaves ViewBag.Reporte null while the view still
        /// renders with the current user profile.
        /// </summary>
        [HttpGet()]
        [ActionName("Preparar")]
        public ActionResult Preparar(string id)
        {
            Zeion.Reports.Reporte reporte = null;
            // Skipping the lookup for an empty id keeps ReportManager from being asked for a
            // report with no key.
            if (!string.IsNullOrEmpty(id))
            {
                reporte = Zeion.Reports.ReportManager.ObtenerReporte(id);
            }
            ViewBag.Reporte = reporte;
            return View(Models.UserProfile.Current);
        }

        /// <summary>
        /// Reachable under the action name Editor, not Descargar, so routes and links must use
        /// Editor; the view receives only the current user profile as its model.
        /// </summary>
        [HttpGet()]
        [ActionName("Editor")]
        public ActionResult Descargar(string id)
        {
            return View(Models.UserProfile.Current);
        }

        /// <summary>
        /// When ProcesarOrdenCompra finds no order, the NoFound view is returned with a localized
        /// header and description. Otherwise the assembled OrdenCompraInfo is bound to
        /// RptOrdenCompra, and the company name, address and phones come from
        /// Configuration.Globals; AgregarParametrosGenericos is not called, so this report receives
        /// no branch, version or user parameters.
        /// </summary>
        public ActionResult OrdenCompra(uint id)
        {
            var passport = ZeionMembershipManager.GetCurrentPassport();

            OrdenCompraInfo info = ProcesarOrdenCompra(id);

            if (info == null)
            {
                ViewBag.Header = Properties.Resources.NoLocalizada;
                ViewBag.Description = Properties.Resources.OrdenCompraNoLocalizada;

                return View("Reportes/NoFound");
            }

            RptOrdenCompra reporte = new RptOrdenCompra();
            reporte.DataSource = info;

            // The three parameter names must exist in RptOrdenCompra, since values are assigned
            // through the ReportParameters indexer by name.
            reporte.ReportParameters["Empresa"].Value = Configuration.Globals.NombreEmpresa;
            reporte.ReportParameters["Direccion"].Value = Configuration.Globals.DireccionEmpresa;
            reporte.ReportParameters["Telefonos"].Value = Configuration.Globals.TelefonosEmpresa;

            return View("Visor", reporte);
        }

        /// <summary>
        /// Static, so code outside a request can build the same purchase-order data. Returns null
        /// only when the order itself is missing. Every other piece (supplier, requesting employee,
        /// branch, policy, term, period) is fetched with its own call, one per article line plus
        /// six more, so an order with ten active lines makes seventeen lookups.
        /// </summary>
        public static OrdenCompraInfo ProcesarOrdenCompra(uint id)
        {
            var orden = DataLibrary.BMCompras.ObtenerOrden(id);
            if (orden == null) return null;

            DetalleCompraInfoList detalles = new DetalleCompraInfoList();
            foreach (DetalleOrdenCompra detOrden in orden.Detalles)
            {
                // Cancelled lines are left out, so an order whose lines are all cancelled still
                // yields an OrdenCompraInfo, with an empty Detalles list.
                if (detOrden.Status == StatusOrdenCompra.Cancelada)
                {
                    continue;
                }

                // Each kept line is paired with its article record so the report can print article
                // data beside quantities and prices of the order line.
                detalles.Add(new DetalleOrdenCompraInfo()
                {
                    Detalle = detOrden,
                    Articulo = DataLibrary.BMArticulos.ObtenerArticulo(detOrden.IdArticulo)
                });
            }

            // Fetched before the initializer because both Plazo and Periodo are read from this
            // policy's IdPlazo and IdPeriodo.
            PoliticaCredito politica = DataLibrary.BMPoliticas.ObtenerPoliticaCredito(orden.IdPolitica);

            // Solicita is resolved from ModificadoPor, the last employee to modify the order, not
            // from its creator.
            return new OrdenCompraInfo()
            {
                Orden = orden,
                Detalles = detalles,
                Proveedor = DataLibrary.BMCompras.ObtenerProveedor(orden.IdProveedor),
                Solicita = DataLibrary.BMPersonal.ObtenerEmpleado(orden.ModificadoPor),
                Sucursal = DataLibrary.BMSucursales.ObtenerSucursal(orden.IdSucursal),
                Politica = politica,
                Plazo = DataLibrary.BMPoliticas.ObtenerPlazo(politica.IdPlazo),
                Periodo = DataLibrary.BMPoliticas.ObtenerPeriodo(politica.IdPeriodo)
            };
        }

        /// <summary>
        /// A raw "ids" request parameter, when present, replaces the model-bound array. The stock
        /// records and their header rows come from ProcesarMovimientosAlmacen. The Entradas flag is
        /// decided by the first kept record only, so a list mixing entries and exits is labelled by
        /// whichever record came first, and Historial is simply the negation of aplicados.
        /// </summary>
        public ActionResult EntradasAlmacen(uint[] ids, bool aplicados)
        {
            var passport = ZeionMembershipManager.GetCurrentPassport();

            // Request.Params spans query string, form, cookies and server variables, so an ids
            // value sent as one string is parsed by Utilities.FromStringToUIntArray and overrides
            // whatever the binder produced.
            if (HttpContext.Request.Params["ids"] != null)
                ids = Utilities.FromStringToUIntArray(HttpContext.Request.Params["ids"]);

            MovimientosFisicosInfo movimientos = null;
            ExistenciasFisicas existencias = null;

            if (ids != null)
                ProcesarMovimientosAlmacen(ids, out movimientos, out existencias);

            // The main report is bound to the header rows and the detail sub-report to the stock
            // records, so each header row groups the records that share its origin.
            RptMovtoAlmacen reporte = new RptMovtoAlmacen();

            reporte.DataSource = movimientos;
            reporte.subRptDetalle.DataSource = existencias;

            var empleado = DataLibrary.BMPersonal.ObtenerEmpleadoEnSesion();

            // True only when at least one record survived the filtering and the first one is an
            // entry; with zero kept records the flag is false.
            reporte.ReportParameters["Entradas"].Value = (existencias.Count > 0 && existencias[0].Movimiento == TipoMovimiento.Entrada);
            // aplicados true gives Historial false, and the other way round.
            reporte.ReportParameters["Historial"].Value = !aplicados;
            AgregarParametrosGenericos(reporte);
            return View("Visor", reporte);
        }
        /// <summary>
        /// Keeps only stock records that exist and are in Aplicado status, in the order the ids
        /// were given. Each origin type has its own dictionary, created on first use, so a
        /// purchase, sale, request or service order adds one header row the first time its origin
        /// id appears; later records of the same origin go only to existencias. Imports get no
        /// lookup and instead a running number, so each import record becomes its own header.
        /// </summary>
        public static void ProcesarMovimientosAlmacen(uint[] ids, out MovimientosFisicosInfo movimientos, out ExistenciasFisicas existencias)
        {
            movimientos = new MovimientosFisicosInfo();
            existencias = new ExistenciasFisicas();

            Dictionary<uint, Compra> compras = null;
            Dictionary<uint, Venta> ventas = null;
            Dictionary<uint, Peticion> peticiones = null;
            Dictionary<uint, OrdenServicio> servicios = null;
            ExistenciaFisica exis;


            Compra compra;
            Venta venta;
            Peticion peticion;
            OrdenServicio servicio;
            // idIncremental numbers import records from 1 upward across the whole call,
            // independent of their real IdOrigen.
            uint idOrigen = 0;
            uint idIncremental = 1;

            foreach (uint id in ids)
            {
                exis = DataLibrary.BMAlmacenes.ObtenerExistenciaFisicaPorId(id);
                // A missing id or a record not yet applied is skipped silently and appears in
                // neither output list.
                if (exis == null || exis.Status != StatusMovimientoFisico.Aplicado)
                {
                    continue;
                }

                idOrigen = exis.IdOrigen;

                #region Orígenes
                // Origins not listed in the switch add no header row but still reach the series
                // step and existencias below.
                switch (exis.Origen)
                {
                    case TipoOrigenFisico.Compra:
                        if (compras == null)
                            compras = new Dictionary<uint, Compra>();

                        // Only the first record of a given purchase creates a header. If the
                        // purchase cannot be loaded nothing is cached, so a later record of that
                        // purchase triggers the lookup again.
                        if (!compras.ContainsKey(idOrigen))
                        {
                            compra = DataLibrary.BMCompras.ObtenerCompra(idOrigen);
                            if (compra != null)
                            {
                                compras.Add(idOrigen, compra);
                                // The header takes Id from this first record, the invoice and date
                                // from the purchase, and TieneCompras true; the other origins
                                // leave Factura empty and TieneCompras false.
                                movimientos.Add(new MovimientoFisicoInfo() { Id = exis.Id, IdOrigen = idOrigen, Factura = compra.Factura, FechaProgramada = compra.Fecha, FechaAplicada = exis.Aplicado, Origen = TipoOrigenFisico.Compra, TieneCompras=true });
                            }
                        }
                        break;

                    // Sales are dated by FechaVenta, requests by FechaRequerida and service orders
                    // by Fecha, each placed in FechaProgramada of the header.
                    case TipoOrigenFisico.Venta:
                        if (ventas == null)
                            ventas = new Dictionary<uint, Venta>();

                        if (!ventas.ContainsKey(idOrigen))
                        {
                            venta = DataLibrary.BMVentas.ObtenerVenta(idOrigen);
                            if (venta != null)
                            {
                                ventas.Add(idOrigen, venta);
                                movimientos.Add(new MovimientoFisicoInfo() { Id = exis.Id, IdOrigen = idOrigen, Factura = string.Empty, FechaProgramada = venta.FechaVenta, FechaAplicada = exis.Aplicado, Origen = TipoOrigenFisico.Venta ,TieneCompras = false});
                            }
                        }
                        break;

                    case TipoOrigenFisico.Peticion:
                        if (peticiones == null)
                            peticiones = new Dictionary<uint, Peticion>();

                        if (!peticiones.ContainsKey(idOrigen))
                        {
                            peticion = DataLibrary.BMDistribucion.ObtenerPeticion(idOrigen);
                            if (peticion != null)
                            {
                                peticiones.Add(idOrigen, peticion);
                                movimientos.Add(new MovimientoFisicoInfo() { Id = exis.Id, IdOrigen = idOrigen, Factura = string.Empty, FechaProgramada = peticion.FechaRequerida, FechaAplicada = exis.Aplicado, Origen = TipoOrigenFisico.Peticion, TieneCompras = false });
                            }
                        }
                        break;

                    case TipoOrigenFisico.OrdenServicio:
                        if (servicios == null)
                            servicios = new Dictionary<uint, OrdenServicio>();

                        if (!servicios.ContainsKey(idOrigen))
                        {
                            servicio = DataLibrary.BMServicioTecnico.ObtenerOrdenServicio(idOrigen);
                            if (servicio != null)
                            {
                                servicios.Add(idOrigen, servicio);
                                movimientos.Add(new MovimientoFisicoInfo() { Id = exis.Id, IdOrigen = idOrigen, Factura = string.Empty, FechaProgramada = servicio.Fecha, FechaAplicada = exis.Aplicado, Origen = TipoOrigenFisico.OrdenServicio, TieneCompras = false });
                            }
                        }
                        break;

                    // Imports have no origin document to load, so the header uses the record's own
                    // creation date and the current running number as IdOrigen.
                    case TipoOrigenFisico.Importación:

                        movimientos.Add(new MovimientoFisicoInfo() { Id = exis.Id, IdOrigen = idIncremental, Factura = string.Empty, FechaProgramada = exis.Creado, FechaAplicada = exis.Aplicado, Origen = TipoOrigenFisico.Importación, TieneCompras = false });
                        // The record's IdOrigen is overwritten with the same number so it matches
                        // its header row. With two imports, the first gets 1 and idIncremental
                        // becomes 2, the second gets 2 and idIncremental ends at 3.
                        exis.IdOrigen = idIncremental++;
                        break;

                }
                #endregion

                // Exit records get their article series loaded by stock id when they arrived
                // without them; entry records keep Series as loaded.
                if (exis.Movimiento == TipoMovimiento.Salida)
                {
                    if (exis.Series == null)
                        exis.Series = DataLibrary.BMAlmacenes.ObtenerSeriesArticulos(id);
                }

                // Every applied record is added here, even one whose origin could not be loaded
                // and so has no header row to group under.
                existencias.Add(exis);
            }
        }

        /// <summary>
        /// Names default to empty strings and the report date to the current time, so a missing
        /// order still renders a report with a null data source and blank parameters. For a found
        /// order the invoice of a direct order is filled in when absent, branch, service-branch and
        /// creator names are resolved, and the case text and date come from the last follow-up
        /// found between the order's date and now.
        /// </summary>
        public ActionResult OrdenServicio(uint id)
        {
            var passport = ZeionMembershipManager.GetCurrentPassport();

            string sucursal = string.Empty;
            string almacen = string.Empty;
            string elaboro = string.Empty;
            string caso = string.Empty;
            DateTime fechaReporte = DateTime.Now;

            OrdenServicio orden = DataLibrary.BMServicioTecnico.ObtenerOrdenServicio(id);
            if (orden != null)
            {
                // The invoice is looked up by voucher type, series and folio only for orders with
                // origin Directo that did not already carry one.
                if (orden.Origen == OrigenServicio.Directo)
                {
                    if (orden.Factura == null)
                        orden.Factura = DataLibrary.BMCajas.ObtenerComprobantePorFolio(orden.TipoComprobante, orden.SerieComprobante, orden.FolioComprobante);
                }

                Sucursal suc = DataLibrary.BMSucursales.ObtenerSucursal(orden.IdSucursal);
                if (suc != null)
                    sucursal = suc.Nombre;

                // IdAlmacen is resolved through the same branch lookup; its name becomes the
                // SucursalServicio parameter.
                suc = DataLibrary.BMSucursales.ObtenerSucursal(orden.IdAlmacen);
                if (suc != null)
                    almacen = suc.Nombre;

                Empleado empl = DataLibrary.BMPersonal.ObtenerEmpleado(orden.CreadoPor);
                if (empl != null)
                    elaboro = empl.Nombre;

                // The range runs from the order's own date to this moment, and the two trailing
                // zeros are passed as given.
                SeguimientosServicio segts = DataLibrary.BMServicioTecnico.ObtenerSeguimientos(orden.Id, orden.Fecha, DateTime.Now, 0, 0);
                if (segts.Count > 0)
                {
                    // The last entry supplies the case text and date; with three follow-ups, index
                    // 2 is used. An empty list keeps caso empty and the date at now.
                    int inx = segts.Count - 1;
                    caso = segts[inx].Caso;
                    fechaReporte = segts[inx].Fecha;
                }
            }

            Nyx.Reports.ServicioTecnico.OrdenServicio reporte = new Reports.ServicioTecnico.OrdenServicio();
            reporte.DataSource = orden;

            Empleado empleado = DataLibrary.BMPersonal.ObtenerEmpleadoEnSesion();

            // These five parameters carry the values resolved above, so a missing order leaves
            // them empty and FechaReporte at the current time.
            reporte.ReportParameters["Sucursal"].Value = sucursal;
            reporte.ReportParameters["SucursalServicio"].Value =almacen;
            reporte.ReportParameters["Elaboro"].Value = elaboro;
            reporte.ReportParameters["Caso"].Value = caso;
            reporte.ReportParameters["FechaReporte"].Value = fechaReporte;
            AgregarParametrosGenericos(reporte);

            return View("Visor", reporte);
        }

        /// <summary>
        /// Costo starts at zero and stays there unless the order links a sale whose detail holds
        /// the order's article, in which case that line's unit cost is used. The change letter and
        /// its supplier are loaded when present. Only SucursalActiva and Usuario are set on the
        /// report, not the full set from AgregarParametrosGenericos.
        /// </summary>
        public ActionResult CartaCambio(uint id)
        {
            var passport = ZeionMembershipManager.GetCurrentPassport();
            CartaCambioModel cartaCambio = new CartaCambioModel() { Costo = Decimal.Zero };

            OrdenServicio orden = DataLibrary.BMServicioTecnico.ObtenerOrdenServicio(id);
            if (orden != null)
            {
                if (orden.Origen == OrigenServicio.Directo)
                {
                    if (orden.Factura == null)
                        orden.Factura = DataLibrary.BMCajas.ObtenerComprobantePorFolio(orden.TipoComprobante, orden.SerieComprobante, orden.FolioComprobante);
                }

                // An IdVenta of 0 means there is no linked sale, so no sale lookup is made.
                if (orden.IdVenta != 0)
                {
                    Venta venta = DataLibrary.BMVentas.ObtenerVenta(orden.IdVenta);
                    if (venta != null)
                    {
                        foreach (DetalleVenta dVenta in venta.Detalle)
                        {
                            if (dVenta.IdArticulo == orden.IdArticulo)
                            {
                                cartaCambio.Costo = dVenta.CostoUnitario;
                                // Stops at the first line for the article, so a sale listing the
                                // same article twice uses the earlier line's unit cost.
                                break;
                            }
                        }
                    }
                }

                // The supplier is looked up only when a change letter exists, so Proveedor stays
                // null for an order without one.
                cartaCambio.Carta = DataLibrary.BMServicioTecnico.ObtenerCartaCambio(orden.Id);
                if (cartaCambio.Carta != null)
                    cartaCambio.Proveedor = DataLibrary.BMCompras.ObtenerProveedor(cartaCambio.Carta.IdProveedor);
            }

            // Set outside the null check, so a missing order leaves Servicio null while Costo
            // stays zero.
            cartaCambio.Servicio = orden;

            Reports.ServicioTecnico.CartaCambio reporte = new Reports.ServicioTecnico.CartaCambio();
            reporte.DataSource = cartaCambio;

            Empleado empleado = DataLibrary.BMPersonal.ObtenerEmpleadoEnSesion();

            reporte.ReportParameters["SucursalActiva"].Value = ObtenerSucursalActiva();
            reporte.ReportParameters["Usuario"].Value = empleado.Nombre;

            return View("Visor", reporte);
        }
        /// <summary>
        /// Driver and vehicle are fetched only when the order did not bring them along.
        /// </summary>
        public ActionResult OrdenTransporte(uint id)
        {
            var passport = ZeionMembershipManager.GetCurrentPassport();

            OrdenTransporte orden = DataLibrary.BMDistribucion.ObtenerOrdenTransporte(id);
            if (orden != null)
            {
                if (orden.Chofer == null)
                    orden.Chofer = DataLibrary.BMPersonal.ObtenerEmpleado(orden.IdChofer);

                if (orden.Vehiculo == null)
                    orden.Vehiculo = DataLibrary.BMDistribucion.ObtenerVehiculo(orden.IdVehiculo);
            }

            Nyx.Reports.Distribucion.OrdenTransporte reporte = new Nyx.Reports.Distribucion.OrdenTransporte();

            reporte.DataSource = orden;
            // The null-conditional operator makes the detail data source null when no order was
            // found, rather than failing here.
            reporte.rptDetalle.Report.DataSource = orden?.Entregas;
            AgregarParametrosGenericos(reporte);
            return View("Visor", reporte);
        }

        /// <summary>
        /// Deliveries with a quantity below one are skipped. Every remaining delivery adds a line
        /// to the article sub-report, but only the first delivery of each origin, keyed by origin
        /// type and id, joins the header list. Branches and, for sales, the client are set on the
        /// delivery objects themselves, which the cache and the header list share.
        /// </summary>
        public ActionResult EntregaMercancia(uint id)
        {
            var passport = ZeionMembershipManager.GetCurrentPassport();

            OrdenTransporte orden = DataLibrary.BMDistribucion.ObtenerOrdenTransporte(id);
            EntregasOrigen origenes = new EntregasOrigen();
            Dictionary<string, Entrega> cacheEntregas = new Dictionary<string, Entrega>();
            EntregaArticulos articulos = new EntregaArticulos();
            string key;

            if (orden != null)
            {
                foreach (EntregaOrigen entrega in orden.Entregas)
                {
                    // Zero and negative quantities fall under this test; such deliveries add
                    // neither an article line nor a header.
                    if (entrega.Cantidad < 1)
                        continue;

                    if (entrega.SucursalOrigen == null)
                        entrega.SucursalOrigen = DataLibrary.BMSucursales.ObtenerSucursal(entrega.IdSucursal);

                    // The destination branch matters only for transfers, so it is resolved only
                    // for deliveries of type Traspaso.
                    if (entrega.Tipo == TipoEntrega.Traspaso && entrega.SucursalDestino == null)
                        entrega.SucursalDestino = DataLibrary.BMSucursales.ObtenerSucursal(entrega.IdSucursalSolicita);

                    articulos.Add(new EntregaArticulo()
                    {
                        Cantidad = entrega.Cantidad,
                        Descripcion = entrega.Descripcion,
                        IdOrigen = entrega.IdOrigen,
                        Origen = entrega.Origen,
                        Sucursal = entrega.SucursalOrigen
                    });

                    // The key joins the enum name and the origin id, e.g. a sale with id 42 gives
                    // "Venta-42", so two deliveries of that sale produce one header and two
                    // article lines.
                    key = $"{entrega.Origen}-{entrega.IdOrigen}";
                    if (!cacheEntregas.ContainsKey(key))
                    {
                        cacheEntregas.Add(key, entrega);
                        origenes.Add(entrega);
                    }

                    // The client is set on the very object already added to origenes, so assigning
                    // it after the add still reaches the header row.
                    if (entrega.Origen == TipoOrigenEntrega.Venta)
                    {
                        if (entrega.Cliente == null)
                            entrega.Cliente = DataLibrary.BMDistribucion.ObtenerClientePorEntrega(entrega.Id);
                    }
                }
            }

            Nyx.Reports.Distribucion.EntregaMercancia reporte = new Nyx.Reports.Distribucion.EntregaMercancia();
            reporte.DataSource = origenes;
            reporte.srptDetalleMercancia.Report.DataSource = articulos;
            AgregarParametrosGenericos(reporte);
            // IdOrden receives the requested id even when no order was found.
            reporte.ReportParameters["IdOrden"].Value = id.ToString();
            return View("Visor", reporte);
        }

        /// <summary>
        /// Binds the insurance policy exactly as returned, null included, and sets no report
        /// parameters.
        /// </summary>
        public ActionResult PolizaSeguro(uint id)
        {
            var passport = ZeionMembershipManager.GetCurrentPassport();

            PolizaSeguro poliza = DataLibrary.BMCajas.ObtenerPolizaSeguro(id);

            Nyx.Reports.Ventas.RptPolizaCredito reporte = new Nyx.Reports.Ventas.RptPolizaCredito();
            reporte.DataSource = poliza;
            return View("Visor", reporte);
        }

        /// <summary>
        /// With no sale, only Venta is set (to null) and the report renders from that. Otherwise
        /// policy, period, term, branch and payments are loaded, and among the sale's invoice
        /// vouchers the one with the highest Importe becomes info.Factura.
        /// </summary>
        public ActionResult ContratoCredito(uint id)
        {
            var passport = ZeionMembershipManager.GetCurrentPassport();

            Venta venta = DataLibrary.BMVentas.ObtenerVenta(id);
            InfoContratoCredito info = new InfoContratoCredito() { Venta = venta };
            if (venta != null)
            {
                info.Politica = DataLibrary.BMPoliticas.ObtenerPoliticaCredito(venta.IdPolitica);

                // Period and term are read from the policy just loaded, so the policy lookup must
                // come first.
                info.Periodo = DataLibrary.BMPoliticas.ObtenerPeriodo(info.Politica.IdPeriodo);
                info.Plazo = DataLibrary.BMPoliticas.ObtenerPlazo(info.Politica.IdPlazo);
                info.Sucursal = DataLibrary.BMSucursales.ObtenerSucursal(venta.IdSucursal);
                info.Pagos = DataLibrary.BMCajas.ObtenerPagosPorVenta(id);

                // Only the voucher type and the sale id narrow the search; the other arguments are
                // zeros, "0", DateTime.MinValue and NoDefinido, passed as given.
                Comprobantes comprobantes = DataLibrary.BMCajas.ObtenerComprobantes(TipoComprobante.Factura, 0, id, 0, 0, "0", 0,DateTime.MinValue,DateTime.MinValue, OrigenComprobante.NoDefinido, StatusComprobante.NoDefinido,0,0);

                // Starting at 0 with a strict greater-than means the first of several equal maxima
                // wins and a voucher with zero or negative Importe is never chosen; amounts 500,
                // 800, 800 pick the first 800.
                decimal importe = 0;
                foreach (Comprobante comprobante in comprobantes)
                {
                    if (comprobante.Importe > importe)
                    {
                        importe = comprobante.Importe;
                        info.Factura = comprobante;
                    }
                }
            }

            Nyx.Reports.Ventas.RptContratoCredito reporte = new Nyx.Reports.Ventas.RptContratoCredito();
            reporte.DataSource = info;
            return View("Visor", reporte);
        }
        /// <summary>
        /// Unlike the credit contract, a missing sale answers with 404 here. The detail sub-report
        /// is bound to the sale's lines and the Cliente parameter to its client name.
        /// </summary>
        public ActionResult ContratoApartado(uint id)
        {
            var passport = ZeionMembershipManager.GetCurrentPassport();

            Venta venta = DataLibrary.BMVentas.ObtenerVenta(id);
            if (venta == null)
                return HttpNotFound();

            Nyx.Reports.Ventas.RptContratoApartado reporte = new Nyx.Reports.Ventas.RptContratoApartado();
            reporte.DataSource = venta;
            reporte.rptDetalle.Report.DataSource = venta.Detalle;
            reporte.ReportParameters["Cliente"].Value = venta.NombreCliente;
            return View("Visor", reporte);
        }


        /// <summary>
        /// Sets SucursalActiva, Version, Usuario and Puesto, so any report passed in has to define
        /// those four parameters. Usuario and Puesto are read from the session employee and that
        /// employee's Puesto object.
        /// </summary>
        public void AgregarParametrosGenericos(Report reporte)
        {
            reporte.ReportParameters["SucursalActiva"].Value = ObtenerSucursalActiva(); //Obtiene la sucursal que esta definida en la cookie
            // The version shown is the application's, as reported by AssemblyUtility, so every
            // printed report records which build produced it.
            reporte.ReportParameters["Version"].Value = Zeion.Helpers.AssemblyUtility.GetApplicationVersionNumber();

            Empleado empleado = DataLibrary.BMPersonal.ObtenerEmpleadoEnSesion();
            reporte.ReportParameters["Usuario"].Value = empleado.Nombre;
            reporte.ReportParameters["Puesto"].Value = empleado.Puesto.Nombre;
        }
        /// <summary>
        /// Reads the branch id from the cookie with the literal name shown and returns that
        /// branch's name. A missing cookie, a value that is not an unsigned integer, or an unknown
        /// branch all give an empty string; "abc" fails TryParse, while "7" returns the name of
        /// branch 7 if it exists.
        /// </summary>
        public string ObtenerSucursalActiva()
        {
            if (Request.Cookies["ZS%253ASUCURSAL_SEL"] != null)
            {
                uint idSucursal = 0;
                if (uint.TryParse(Request.Cookies["ZS%253ASUCURSAL_SEL"].Value, out idSucursal))
                {
                    Sucursal sucursal = DataLibrary.BMSucursales.ObtenerSucursal(idSucursal);
                    if (sucursal != null)
                        return sucursal.Nombre;
                }

            }
            return string.Empty;
        }

        /// <summary>
        /// True only for a non-empty name containing no character from Path.GetInvalidFileNameChars
        /// and equal to its own Path.GetFileName, so a value with a directory part such as
        /// "a\b.pdf" is refused. The Crystal Reports actions call it on the name they are about to
        /// write and send.
        /// </summary>
        private static bool EsNombreArchivoValido(string nombre)
        {
            return !string.IsNullOrEmpty(nombre)
                && nombre.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && Path.GetFileName(nombre) == nombre;
        }

        /// <summary>
        /// Renders the report in memory through ReportProcessor in PDF format with no device info,
        /// then writes the bytes to fileInfo.Filepath, replacing any file already there through
        /// FileMode.Create.
        /// </summary>
        public static void GuardarComoPDF(Report reporte, FileDetail fileInfo)
        {
            Telerik.Reporting.Processing.ReportProcessor reportPrs = new Telerik.Reporting.Processing.ReportProcessor();
            Telerik.Reporting.InstanceReportSource reportSource = new Telerik.Reporting.InstanceReportSource();
            reportSource.ReportDocument = reporte;
            Telerik.Reporting.Processing.RenderingResult reportResult = reportPrs.RenderReport("PDF", reportSource, null);
            string fName = fileInfo.Filepath;

            using (FileStream fstream = new FileStream(fName, FileMode.Create))
            {
                // The writer is created with leaveOpen true, so disposing it flushes the bytes and
                // the outer using block closes the FileStream.
                using (BinaryWriter writer =
                    new BinaryWriter(fstream, System.Text.Encoding.UTF8, true))
                {
                    writer.Write(reportResult.DocumentBytes);
                }
            }
        }
        /// <summary>
        /// Renders and writes exactly as GuardarComoPDF does; the only input that differs is the
        /// FileDetail its caller prepares.
        /// </summary>
        public static void GuardarComoPDFCompras(Report reporte, FileDetail fileInfo)
        {
            Telerik.Reporting.Processing.ReportProcessor reportPrs = new Telerik.Reporting.Processing.ReportProcessor();
            Telerik.Reporting.InstanceReportSource reportSource = new Telerik.Reporting.InstanceReportSource();
            reportSource.ReportDocument = reporte;
            Telerik.Reporting.Processing.RenderingResult reportResult = reportPrs.RenderReport("PDF", reportSource, null);
            string fName = fileInfo.Filepath; // named after the FileID (== HASH, by which the order's mail finds it)

            using (FileStream fstream = new FileStream(fName, FileMode.Create))
            {
                using (BinaryWriter writer =
                    new BinaryWriter(fstream, System.Text.Encoding.UTF8, true))
                {
                    writer.Write(reportResult.DocumentBytes);
                }
            }
        }


        /// <summary>
        /// Walks the transport order like EntregaMercancia, also noting whether any counted
        /// delivery is a zero-cost transfer. Without one it returns the default view. With one it
        /// fetches the transfer voucher: if none exists it is created in a transaction, stamped
        /// through FACTURAdatos and EmitirTraslado and its PDF streamed; if it exists without a PDF
        /// name it is stamped; if it has a PDF that file is streamed. Otherwise the delivery report
        /// is returned.
        /// </summary>
        public ActionResult FacturasTraslado(uint id)
        {
            var passport = ZeionMembershipManager.GetCurrentPassport();

            OrdenTransporte orden = DataLibrary.BMDistribucion.ObtenerOrdenTransporte(id);
            EntregasOrigen origenes = new EntregasOrigen();
            Dictionary<string, Entrega> cacheEntregas = new Dictionary<string, Entrega>();
       
            EntregaArticulos articulos = new EntregaArticulos();
            string key;
            bool traslados = false;
            if (orden != null)
            {
                foreach (EntregaOrigen entrega in orden.Entregas)
                {
                    if (entrega.Cantidad < 1)
                        continue;

                    if (entrega.SucursalOrigen == null)
                        entrega.SucursalOrigen = DataLibrary.BMSucursales.ObtenerSucursal(entrega.IdSucursal);

                    if (entrega.Tipo == TipoEntrega.Traspaso && entrega.SucursalDestino == null)
                        entrega.SucursalDestino = DataLibrary.BMSucursales.ObtenerSucursal(entrega.IdSucursalSolicita);

                    articulos.Add(new EntregaArticulo()
                    {
                        Cantidad = entrega.Cantidad,
                        Descripcion = entrega.Descripcion,
                        IdOrigen = entrega.IdOrigen,
                        Origen = entrega.Origen,
                        Sucursal = entrega.SucursalOrigen
                    });
                    // A single TrasladoSinCosto delivery is enough to go on to voucher handling;
                    // the walk still finishes so the report data stays complete.
                    if(entrega.Origen== TipoOrigenEntrega.TrasladoSinCosto)
                    {
                        traslados = true;
                     
                    }
                    key = $"{entrega.Origen}-{entrega.IdOrigen}";
                    if (!cacheEntregas.ContainsKey(key))
                    {
                        cacheEntregas.Add(key, entrega);
                        origenes.Add(entrega);
                    }

                    if (entrega.Origen == TipoOrigenEntrega.Venta)
                    {
                        if (entrega.Cliente == null)
                            entrega.Cliente = DataLibrary.BMDistribucion.ObtenerClientePorEntrega(entrega.Id);
                    }
                }
            }
            // Reached both when no counted delivery is a zero-cost transfer and when no order was
            // found, since traslados stays false in either case.
            if (!traslados)
            {
                return View();
            }

            // A null result means no transfer voucher exists yet for this order id.
            EmisionComprobante resutd = DataLibrary.Data.DAComprobantes.ObtenerParaEmitirTraslado(id);
            if (resutd == null)
            {
                
                bool result = false;
                // The voucher insert runs in its own transaction and is committed before
                // ObtenerParaEmitirTraslado is called again, so the second read sees the new row.
                using (TransactionWrapper tW = new TransactionWrapper(DataLibrary.Configuration.Globales.ConnectionString))
                {
                    
                    // The voucher is created with zero amounts, taxes and interest, folio 0,
                    // series "TR", type TrasladoCosto, origin Distribucion and the order id stored
                    // in IdVenta; the fixed address, movement, business-name and user ids are
                    // stored as they stand.
                    Comprobante comprobante = new Comprobante();
                    comprobante.Fecha = DateTime.Now;
                    comprobante.Folio = 0;
                    comprobante.Serie = "TR";                                   
                    comprobante.IdDireccion = 151608;
                    comprobante.IdMovimiento = 5248;
                    comprobante.IdRazonSocial = 119725;
                    comprobante.IdVenta = id;
                    comprobante.Importe = 0;
                    comprobante.Impuesto = 0;
                    comprobante.Intereses = 0;
                    comprobante.Observaciones = string.Empty;
                    comprobante.Origen = OrigenComprobante.Distribucion;
                    comprobante.PorcentajeImpuesto = 0;
                    comprobante.PorcentajeInteres = 0;
                    comprobante.PrimerPago = 0;
                    comprobante.Subtotal = 0;
                    comprobante.Tipo = TipoComprobante.TrasladoCosto;
                    comprobante.CreadoPor = 1;
                    comprobante.ModificadoPor = 1;
                    result = DataLibrary.Data.DAComprobantes.GuardarComprobanteTraslado(comprobante, tW.Connection, tW.Transaction);
                    // A failed insert returns 500 before Commit is reached, so nothing from this
                    // transaction is committed.
                    if (!result)
                        return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError);
                    tW.Commit();
                    resutd = DataLibrary.Data.DAComprobantes.ObtenerParaEmitirTraslado(id);
                    // The false, false and "0" arguments are passed as given. The result carries
                    // the stamp plus the XML and PDF file names, which EmitirTraslado records
                    // against the voucher together with the session employee's id.
                    EmisionComprobante datosComprobanteFactura = ApalachesFacturas.generacionfactura.clscfd.FACTURAdatos(resutd, false, false, orden, "0");
                    Timbre timbre = datosComprobanteFactura.Timbre;
                    resutd.Timbre = DataLibrary.Data.DAComprobantes.EmitirTraslado(resutd.Id, timbre.Fecha, timbre.UUID, datosComprobanteFactura.NombreXML, datosComprobanteFactura.NombrePDF, DataLibrary.BMPersonal.ObtenerIdEmpleadoEnSesion());
                    // A non-empty UUID means the stamp came back, and the PDF named in the result
                    // is streamed from the APL.PDFPath folder.
                    if (timbre.UUID != "")
                    {
                     
                        string pathPDFFile = Zeion.Helpers.ResourceHelper.GetAppSetting("APL.PDFPath").ToString() + datosComprobanteFactura.NombrePDF;
                        System.IO.FileInfo pdfFile = new System.IO.FileInfo(pathPDFFile);
                        // The name goes into Content-Disposition and the body is sent as generic
                        // binary, so the browser downloads the file rather than displaying it.
                        Response.AddHeader("Content-Disposition", "attachment; filename=" + datosComprobanteFactura.NombrePDF);
                        Response.ContentType = "application/octet-stream";
                        Response.WriteFile(pdfFile.FullName);
                        Response.End();
                    }
                    else // the first stamping gave no UUID: once more, with this attempt's stamp and files
                    {
                    EmisionComprobante datosComprobanteFactura2 = ApalachesFacturas.generacionfactura.clscfd.FACTURAdatos(resutd, false, false, orden, "0");                   
                    Timbre timbre2 = datosComprobanteFactura2.Timbre;

                    // The second attempt's stamp and file names are the ones recorded, and its PDF
                    // is streamed whether or not this attempt returned a UUID.
                    resutd.Timbre = DataLibrary.Data.DAComprobantes.EmitirTraslado(resutd.Id, timbre2.Fecha, timbre2.UUID, datosComprobanteFactura2.NombreXML, datosComprobanteFactura2.NombrePDF, DataLibrary.BMPersonal.ObtenerIdEmpleadoEnSesion());
                    string pathPDFFile2 = Zeion.Helpers.ResourceHelper.GetAppSetting("APL.PDFPath").ToString() + datosComprobanteFactura2.NombrePDF;
                    System.IO.FileInfo pdfFile2 = new System.IO.FileInfo(pathPDFFile2);
                    Response.AddHeader("Content-Disposition", "attachment; filename=" + datosComprobanteFactura2.NombrePDF);
                    Response.ContentType = "application/octet-stream";
                    Response.WriteFile(pdfFile2.FullName);
                    Response.End();
                    }
                }
            }
            else
            {
                // An existing voucher with an empty PDF name is stamped here; this branch streams
                // nothing and falls through to the delivery report.
                if (resutd.NombrePDF == "")
                {
                    EmisionComprobante datosComprobanteFactura = ApalachesFacturas.generacionfactura.clscfd.FACTURAdatos(resutd, false, false, orden, "0");
                    Timbre timbre = datosComprobanteFactura.Timbre;
                    resutd.Timbre = DataLibrary.Data.DAComprobantes.EmitirTraslado(resutd.Id, timbre.Fecha, timbre.UUID, datosComprobanteFactura.NombreXML, datosComprobanteFactura.NombrePDF, DataLibrary.BMPersonal.ObtenerIdEmpleadoEnSesion());
                }
                else
                {
                    // An existing voucher that already has a PDF is sent again from disk, without
                    // a new stamp.
                    string pathPDFFile3 = Zeion.Helpers.ResourceHelper.GetAppSetting("APL.PDFPath").ToString() + resutd.NombrePDF;
                    System.IO.FileInfo pdfFile3 = new System.IO.FileInfo(pathPDFFile3);
                    Response.AddHeader("Content-Disposition", "attachment; filename=" + resutd.NombrePDF);
                    Response.ContentType = "application/octet-stream";
                    Response.WriteFile(pdfFile3.FullName);
                    Response.End();
                }
            }
            // Built from the same data as EntregaMercancia, so the delivery report is what the
            // request returns whenever no file was streamed.
            Nyx.Reports.Distribucion.EntregaMercancia reporte = new Reports.Distribucion.EntregaMercancia();
            
            reporte.DataSource = origenes;
            reporte.srptDetalleMercancia.Report.DataSource = articulos;            
            AgregarParametrosGenericos(reporte);
            reporte.ReportParameters["IdOrden"].Value = id.ToString();           
            return View("Visor", reporte);
        }

        /// <summary>
        /// Fills one DataTable from the rows GenReportedos returns for id, binds it to the Crystal
        /// Reports file FinalProyectNyxSNCcopia.rpt, exports a PDF into APL.PDFPath and streams it.
        /// Header columns repeat values from the first row in every row, while payment columns come
        /// from the current row; heading, summary and company lines are fixed strings. The file is
        /// named "PDF" + recibirhorahoy + first row's invoice + ".pdf".
        /// </summary>
        public ActionResult ProyectSoloControllerPdf(uint id, string recibirhorahoy)
        {
            Nyx.Entities.GenPdf2s god;
            god = Nyx.DataLibrary.Data.DAComprobanteProveedor.GenReportedos(id);
            var passport = ZeionMembershipManager.GetCurrentPassport();
            // Values are placed by position in dt.Rows.Add, so the column order here must match
            // the argument order there; decimal columns receive decimal values and the rest
            // default to string.
            System.Data.DataTable dt = new System.Data.DataTable();
            dt.Columns.Add("Factura");
            dt.Columns.Add("FechaHoy");
            dt.Columns.Add("FechaEntrega");
            dt.Columns.Add("FechaFactura");
            dt.Columns.Add("FechaProgramada");
            dt.Columns.Add("FechaDePago");
            dt.Columns.Add("FechaNotaCredito");
            dt.Columns.Add("MetodoPago");
            dt.Columns.Add("NombreBanco");
            dt.Columns.Add("ObservacionesSolicitud");
            dt.Columns.Add("ReferenciaDesglose");
            dt.Columns.Add("SaldoActual", typeof(decimal));
            dt.Columns.Add("TipoDesglose");
            dt.Columns.Add("Referencia");
            dt.Columns.Add("vencimiento");
            dt.Columns.Add("ImporteProveedorDesglose", typeof(decimal));
            dt.Columns.Add("ImporteSolicitud", typeof(decimal));
            dt.Columns.Add("ImporteCompra", typeof(decimal));
            dt.Columns.Add("Titulo");
            dt.Columns.Add("Resumen");
            dt.Columns.Add("Nombre");
            dt.Columns.Add("Empresa");
            dt.Columns.Add("Direccionn");
            dt.Columns.Add("Telefono");
            dt.Columns.Add("SumImporPagos", typeof(decimal));
            dt.Columns.Add("IdSolicitudN");
            dt.Columns.Add("EstatusSoli");
            string param1 = "";
            string param2 = "";
            DateTime param3 = new DateTime();
            DateTime param4 = new DateTime();
            DateTime param5 = new DateTime();
            DateTime param6 = new DateTime();
            DateTime param7 = new DateTime();
            string param8 = "";
            string param9 = "";
            string param10 = "";
            string param11 = "";
            decimal param12 = new decimal();
            string param13 = "";
            string param14 = "";
            DateTime param15 = new DateTime();
            decimal param16 = new decimal();
            decimal param17 = new decimal();
            decimal param18 = new decimal();
            string param19 = "";
            string param20 = "";
            string param21 = "";
            string param22 = "";
            string param23 = "";
            string param24 = "";
            // There is no param25; param26, param27 and param28 fill the 25th, 26th and 27th
            // columns.
            decimal param26 = new decimal();
            int param27 = 0;
            string param28 = "";



            // With an empty list no row is added and param1 stays empty, so the file becomes "PDF"
            // + recibirhorahoy + ".pdf". With three rows, three rows are added, all sharing the
            // first row's invoice, dates, balance and totals but each with its own amount, payment
            // date, note date, method, bank, remarks and breakdown.
            for (int i = 0; i < god.Count; i++)
            {


                param1 = god[0].FacturaPdf;
                param2 = recibirhorahoy;
                param3 = god[0].FechaEntrega;
                param4 = god[0].FechaFactura;
                param5 = god[0].FechaProgramada;
                param12 = god[0].SaldoActualDes;
                param14 = god[0].Referenciapdf;
                param15 = god[0].vencimiento;
                param18 = god[0].ImporteCompra;
                param19 = "Aplicación de la Solicitud de nota de crédito";
                // The summary line ends with the invoice number taken from the first row.
                param20 = "La Solicitud fue aplicada a la factura: " + param1;
                param21 = god[0].Nombre;
                param22 = "Comercializadora Ejemplo S.A. de C.V.";
                param23 = "Calle Principal 100, Col. Centro, Ciudad Ejemplo, México C.P. 00000";
                param24 = "Teléfono (000) 000-00-00";
                // The same per-row amount fills both ImporteSolicitud and
                // ImporteProveedorDesglose.
                param17 = god[i].Importeproveedordesglose;
                param16 = god[i].Importeproveedordesglose;
                param6 = god[i].FechaDePago;
                param7 = god[i].FechanotaCredito;
                param8 = god[i].MetodoPagoDes;
                param9 = god[i].NombreBanco;
                param10 = god[i].Observacionessolicitud;
                param11 = god[i].ReferenciaDesglose;
                param13 = god[i].Tipodesglose;
                param26 = god[0].SumImporPagos;
                param27 = god[0].IdSolicitudN;
                param28 = god[0].EstatusSoli;
                dt.Rows.Add(param1, param2, param3, param4, param5, param6, param7, param8, param9, param10, param11, param12, param13, param14, param15, param16, param17, param18, param19, param20, param21, param22, param23, param24, param26, param27, param28);
            }
            // The name checked is the same one written to disk and sent, so a recibirhorahoy or
            // invoice holding a path separator or other invalid character gets 400 before any file
            // is created.
            if (!EsNombreArchivoValido("PDF" + param2 + param1 + ".pdf"))
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.BadRequest);
            CrystalDecisions.CrystalReports.Engine.ReportDocument rp;
            rp = new CrystalDecisions.CrystalReports.Engine.ReportDocument();
            string rutaRPT = Zeion.Helpers.ResourceHelper.GetAppSetting("APL.RPTPath").ToString();
            // The template path is built by plain concatenation, so the APL.RPTPath setting has to
            // end with a directory separator; the same holds for APL.PDFPath below.
            rp.Load(rutaRPT + "FinalProyectNyxSNCcopia.rpt");
            System.Data.DataSet ds = new System.Data.DataSet();
            // The report receives a copy of dt named DataTable1 inside a new DataSet, leaving dt
            // itself untouched.
            System.Data.DataTable dt2 = dt.Copy();
            dt2.TableName = "DataTable1";
            ds.Tables.Add(dt2);
            rp.SetDataSource(ds);
            string pUrl2 = Zeion.Helpers.ResourceHelper.GetAppSetting("CFD.PDFFormByKey").ToString();
            string ou = Zeion.Helpers.ResourceHelper.GetAppSetting("APL.PDFPath").ToString();
            string ruta = ou + "PDF" + param2 + param1 + ".pdf";
            string generapdf = "PDF" + param2 + param1 + ".pdf";
            // The file is fully written before Close and Dispose release the report, and only then
            // is the same path rebuilt from the setting and streamed.
            rp.ExportToDisk(CrystalDecisions.Shared.ExportFormatType.PortableDocFormat, ruta);
            rp.Close();
            rp.Dispose();
            string param = generapdf;
            string strFilePath = Zeion.Helpers.ResourceHelper.GetAppSetting("APL.PDFPath").ToString() + param;
            System.IO.FileInfo pdfFile = new System.IO.FileInfo(strFilePath);
            Response.AddHeader("Content-Disposition", "attachment; filename=" + param);
            Response.ContentType = "application/octet-stream";
            Response.WriteFile(pdfFile.FullName);
            Response.End();
            // The file is the whole response body, so returning null leaves MVC no view to render.
            return null;

        }

        /// <summary>
        /// Gathers the purchases GenReportedosidcom returns for id and, for each, the
        /// applied-request rows from GenReportedosidcomprassolosolicitudaplicada, adds an
        /// ImporteFullSolicitudNc column and uses FinalProyectNyxSNCcopiaidc.rpt. Each row takes
        /// its header fields from the first row of its own purchase's list. The file is named by
        /// the IdSolicitudN left by the last purchase that had rows, not by an invoice.
        /// </summary>
        public ActionResult ProyectSoloControllerPdfidcompras(uint id, string recibirhorahoy)
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            dt.Columns.Add("Factura");
            dt.Columns.Add("FechaHoy");
            dt.Columns.Add("FechaEntrega");
            dt.Columns.Add("FechaFactura");
            dt.Columns.Add("FechaProgramada");
            dt.Columns.Add("FechaDePago");
            dt.Columns.Add("FechaNotaCredito");
            dt.Columns.Add("MetodoPago");
            dt.Columns.Add("NombreBanco");
            dt.Columns.Add("ObservacionesSolicitud");
            dt.Columns.Add("ReferenciaDesglose");
            dt.Columns.Add("SaldoActual", typeof(decimal));
            dt.Columns.Add("TipoDesglose");
            dt.Columns.Add("Referencia");
            dt.Columns.Add("vencimiento");
            dt.Columns.Add("ImporteProveedorDesglose", typeof(decimal));
            dt.Columns.Add("ImporteSolicitud", typeof(decimal));
            dt.Columns.Add("ImporteCompra", typeof(decimal));
            dt.Columns.Add("Titulo");
            dt.Columns.Add("Resumen");
            dt.Columns.Add("Nombre");
            dt.Columns.Add("Empresa");
            dt.Columns.Add("Direccionn");
            dt.Columns.Add("Telefono");
            dt.Columns.Add("SumImporPagos", typeof(decimal));
            dt.Columns.Add("IdSolicitudN");
            dt.Columns.Add("EstatusSoli");
            dt.Columns.Add("ImporteFullSolicitudNc", typeof(decimal));
            string param1 = "";
            string param2 = "";
            DateTime param3 = new DateTime();
            DateTime param4 = new DateTime();
            DateTime param5 = new DateTime();
            DateTime param6 = new DateTime();
            DateTime param7 = new DateTime();
            string param8 = "";
            string param9 = "";
            string param10 = "";
            string param11 = "";
            decimal param12 = new decimal();
            string param13 = "";
            string param14 = "";
            DateTime param15 = new DateTime();
            decimal param16 = new decimal();
            decimal param17 = new decimal();
            decimal param18 = new decimal();
            string param19 = "";
            string param20 = "";
            string param21 = "";
            string param22 = "";
            string param23 = "";
            string param24 = "";
            decimal param26 = new decimal();
            int param27 = 0;
            string param28 = "";
            decimal param30 = new decimal();
            Nyx.Entities.GenPdf2s god = Nyx.DataLibrary.Data.DAComprobanteProveedor.GenReportedosidcom(id);

            int vivi = 0;
            for (int i = 0; i < god.Count; i++)
            {
                // IdCompras is an int converted with Convert.ToUInt32, which throws
                // OverflowException for a negative value.
                vivi = god[i].IdCompras;
                uint idCompra = Convert.ToUInt32(vivi);
                Nyx.Entities.GenPdf2s god2 = Nyx.DataLibrary.Data.DAComprobanteProveedor.GenReportedosidcomprassolosolicitudaplicada(id, idCompra);
                // A purchase with no applied-request rows adds nothing and leaves the previous
                // values in the param variables.
                for (int z = 0; z < god2.Count; z++)
                {
                    param1 = god2[0].FacturaPdf;
                    param2 = recibirhorahoy;
                    param3 = god2[0].FechaEntrega;
                    param4 = god2[0].FechaFactura;
                    param5 = god2[0].FechaProgramada;
                    param12 = god2[0].SaldoActualDes;
                    param14 = god2[0].Referenciapdf;
                    param15 = god2[0].vencimiento;
                    param18 = god2[0].ImporteCompra;
                    param19 = "Aplicación de la Solicitud de nota de crédito";
                    // Unlike the single-invoice action, this summary carries no invoice number,
                    // since rows may come from several invoices.
                    param20 = "La Solicitud fue aplicada a la facturas: ";
                    param21 = god2[0].Nombre;
                    param22 = "Comercializadora Ejemplo S.A. de C.V.";
                    param23 = "Calle Principal 100, Col. Centro, Ciudad Ejemplo, México C.P. 00000";
                    param24 = "Teléfono (000) 000-00-00";
                    param17 = god2[z].Importeproveedordesglose;
                    param16 = god2[z].Importeproveedordesglose;
                    param6 = god2[z].FechaDePago;
                    param7 = god2[z].FechanotaCredito;
                    param8 = god2[z].MetodoPagoDes;
                    param9 = god2[z].NombreBanco;
                    param10 = god2[z].Observacionessolicitud;
                    param11 = god2[z].ReferenciaDesglose;
                    param13 = god2[z].Tipodesglose;
                    param26 = god2[0].SumImporPagos;
                    param27 = god2[0].IdSolicitudN;
                    param28 = god2[0].EstatusSoli;
                    param30 = god2[0].ImporteFullSolicitudNc;
                    // The 28th argument, param30, fills the extra ImporteFullSolicitudNc column
                    // that this table has beyond the single-invoice layout.
                    dt.Rows.Add(param1, param2, param3, param4, param5, param6, param7, param8, param9, param10, param11, param12, param13, param14, param15, param16, param17, param18, param19, param20, param21, param22, param23, param24, param26, param27, param28, param30);
                }
            }
            // With no rows at all param27 stays 0 and the name becomes "PDF" + recibirhorahoy +
            // "0.pdf".
            if (!EsNombreArchivoValido("PDF" + param2 + param27.ToString() + ".pdf"))
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.BadRequest);
            CrystalDecisions.CrystalReports.Engine.ReportDocument rp;
            rp = new CrystalDecisions.CrystalReports.Engine.ReportDocument();
            string rutaRPT = Zeion.Helpers.ResourceHelper.GetAppSetting("APL.RPTPath").ToString();
            rp.Load(rutaRPT + "FinalProyectNyxSNCcopiaidc.rpt");
            System.Data.DataSet ds = new System.Data.DataSet();
            System.Data.DataTable dt2 = dt.Copy();
            dt2.TableName = "DataTable1";
            ds.Tables.Add(dt2);
            rp.SetDataSource(ds);
            string pUrl2 = Zeion.Helpers.ResourceHelper.GetAppSetting("CFD.PDFFormByKey").ToString();
            string ou = Zeion.Helpers.ResourceHelper.GetAppSetting("APL.PDFPath").ToString();
            string ruta = ou + "PDF" + param2 + param27.ToString() + ".pdf";
            string generapdf = "PDF" + param2 + param27.ToString() + ".pdf";
            rp.ExportToDisk(CrystalDecisions.Shared.ExportFormatType.PortableDocFormat, ruta);
            rp.Close();
            rp.Dispose();
            string param = generapdf;
            string strFilePath = Zeion.Helpers.ResourceHelper.GetAppSetting("APL.PDFPath").ToString() + param;
            System.IO.FileInfo pdfFile = new System.IO.FileInfo(strFilePath);
            Response.AddHeader("Content-Disposition", "attachment; filename=" + param);
            Response.ContentType = "application/octet-stream";
            Response.WriteFile(pdfFile.FullName);
            Response.End();
            return null;
        }

        /// <summary>
        /// Produces the same PDF as ProyectSoloControllerPdf and writes it to the response, then
        /// sends one mail per address in emails, passing the sender account and its password from
        /// configuration and the PDF file name as the last argument.
        /// </summary>
        public ActionResult ProyectSoloControllerPdfemail(uint id, string contacto, string emails, string recibirhorahoy)
        {
            Nyx.Entities.GenPdf2s god;
            god = Nyx.DataLibrary.Data.DAComprobanteProveedor.GenReportedos(id);
            var passport = ZeionMembershipManager.GetCurrentPassport();
            System.Data.DataTable dt = new System.Data.DataTable();
            dt.Columns.Add("Factura");
            dt.Columns.Add("FechaHoy");
            dt.Columns.Add("FechaEntrega");
            dt.Columns.Add("FechaFactura");
            dt.Columns.Add("FechaProgramada");
            dt.Columns.Add("FechaDePago");
            dt.Columns.Add("FechaNotaCredito");
            dt.Columns.Add("MetodoPago");
            dt.Columns.Add("NombreBanco");
            dt.Columns.Add("ObservacionesSolicitud");
            dt.Columns.Add("ReferenciaDesglose");
            dt.Columns.Add("SaldoActual", typeof(decimal));
            dt.Columns.Add("TipoDesglose");
            dt.Columns.Add("Referencia");
            dt.Columns.Add("vencimiento");
            dt.Columns.Add("ImporteProveedorDesglose", typeof(decimal));
            dt.Columns.Add("ImporteSolicitud", typeof(decimal));
            dt.Columns.Add("ImporteCompra", typeof(decimal));
            dt.Columns.Add("Titulo");
            dt.Columns.Add("Resumen");
            dt.Columns.Add("Nombre");
            dt.Columns.Add("Empresa");
            dt.Columns.Add("Direccionn");
            dt.Columns.Add("Telefono");
            dt.Columns.Add("SumImporPagos", typeof(decimal));
            dt.Columns.Add("IdSolicitudN");
            dt.Columns.Add("EstatusSoli");
            string param1 = "";
            string param2 = "";
            DateTime param3 = new DateTime();
            DateTime param4 = new DateTime();
            DateTime param5 = new DateTime();
            DateTime param6 = new DateTime();
            DateTime param7 = new DateTime();
            string param8 = "";
            string param9 = "";
            string param10 = "";
            string param11 = "";
            decimal param12 = new decimal();
            string param13 = "";
            string param14 = "";
            DateTime param15 = new DateTime();
            decimal param16 = new decimal();
            decimal param17 = new decimal();
            decimal param18 = new decimal();
            string param19 = "";
            string param20 = "";
            string param21 = "";
            string param22 = "";
            string param23 = "";
            string param24 = "";
            decimal param26 = new decimal();
            int param27 = 0;
            string param28 = "";
            for (int i = 0; i < god.Count; i++)
            {


                param1 = god[0].FacturaPdf;
                param2 = recibirhorahoy;
                param3 = god[0].FechaEntrega;
                param4 = god[0].FechaFactura;
                param5 = god[0].FechaProgramada;
                param12 = god[0].SaldoActualDes;
                param14 = god[0].Referenciapdf;
                param15 = god[0].vencimiento;
                param18 = god[0].ImporteCompra;
                param19 = "Aplicación de la Solicitud de nota de crédito";
                param20 = "La Solicitud fue aplicada a la factura: " + param1;
                param21 = god[0].Nombre;
                param22 = "Comercializadora Ejemplo S.A. de C.V.";
                param23 = "Calle Principal 100, Col. Centro, Ciudad Ejemplo, México C.P. 00000";
                param24 = "Teléfono (000) 000-00-00";
                param17 = god[i].Importeproveedordesglose;
                param16 = god[i].Importeproveedordesglose;
                param6 = god[i].FechaDePago;
                param7 = god[i].FechanotaCredito;
                param8 = god[i].MetodoPagoDes;
                param9 = god[i].NombreBanco;
                param10 = god[i].Observacionessolicitud;
                param11 = god[i].ReferenciaDesglose;
                param13 = god[i].Tipodesglose;
                param26 = god[0].SumImporPagos;
                param27 = god[0].IdSolicitudN;
                param28 = god[0].EstatusSoli;
                dt.Rows.Add(param1, param2, param3, param4, param5, param6, param7, param8, param9, param10, param11, param12, param13, param14, param15, param16, param17, param18, param19, param20, param21, param22, param23, param24, param26, param27, param28);
            }
            if (!EsNombreArchivoValido("PDF" + param2 + param1 + ".pdf"))
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.BadRequest);
            CrystalDecisions.CrystalReports.Engine.ReportDocument rp;
            rp = new CrystalDecisions.CrystalReports.Engine.ReportDocument();
            string rutaRPT = Zeion.Helpers.ResourceHelper.GetAppSetting("APL.RPTPath").ToString();
            rp.Load(rutaRPT + "FinalProyectNyxSNCcopia.rpt");
            System.Data.DataSet ds = new System.Data.DataSet();
            System.Data.DataTable dt2 = dt.Copy();
            dt2.TableName = "DataTable1";
            ds.Tables.Add(dt2);
            rp.SetDataSource(ds);
            string pUrl2 = Zeion.Helpers.ResourceHelper.GetAppSetting("CFD.PDFFormByKey").ToString();
            string ou = Zeion.Helpers.ResourceHelper.GetAppSetting("APL.PDFPath").ToString();
            string ruta = ou + "PDF" + param2 + param1 + ".pdf";
            string generapdf = "PDF" + param2 + param1 + ".pdf";
            rp.ExportToDisk(CrystalDecisions.Shared.ExportFormatType.PortableDocFormat, ruta);
            rp.Close();
            rp.Dispose();
            string param = generapdf;
            string strFilePath = Zeion.Helpers.ResourceHelper.GetAppSetting("APL.PDFPath").ToString() + param;
            System.IO.FileInfo pdfFile = new System.IO.FileInfo(strFilePath);
            Response.AddHeader("Content-Disposition", "attachment; filename=" + param);
            Response.ContentType = "application/octet-stream";
            Response.WriteFile(pdfFile.FullName);
            // emails has to be non-null here. Split keeps empty pieces, so a trailing separator
            // makes an empty string that is still passed as a recipient.
            string cadena = emails;
            string[] words = cadena.Split(Zeion.Mail.MailManager._emailSeparator);
            foreach (var word in words)
            {
                // The sender address also serves as the login user, and the mail host is given as
                // a literal; the attachment is identified only by the file name in param.
                ApalachesFacturas.generacionfactura.clscfd.mandarcorreoSolicitud(Telnotra.Configuration.ConfigHelper.GetString("Nyx.Correo.Facturacion"), word, "smtp.gmail.com",
                    Telnotra.Configuration.ConfigHelper.GetString("Nyx.Correo.Facturacion"), Telnotra.Configuration.ConfigHelper.GetString("Nyx.Correo.Facturacion.Password"), param);
            }
            // Ending the response may end the request's thread, so it comes after the mails.
            Response.End();
            return null;
        }

        /// <summary>
        /// Combines the per-purchase rows of ProyectSoloControllerPdfidcompras with the mailing
        /// step of ProyectSoloControllerPdfemail. The file is named by IdSolicitudN, and that name
        /// is what each recipient's mail refers to.
        /// </summary>
        public ActionResult ProyectSoloControllerPdfidcomprasemail(uint id, string contacto, string emails, string recibirhorahoy)
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            dt.Columns.Add("Factura");
            dt.Columns.Add("FechaHoy");
            dt.Columns.Add("FechaEntrega");
            dt.Columns.Add("FechaFactura");
            dt.Columns.Add("FechaProgramada");
            dt.Columns.Add("FechaDePago");
            dt.Columns.Add("FechaNotaCredito");
            dt.Columns.Add("MetodoPago");
            dt.Columns.Add("NombreBanco");
            dt.Columns.Add("ObservacionesSolicitud");
            dt.Columns.Add("ReferenciaDesglose");
            dt.Columns.Add("SaldoActual", typeof(decimal));
            dt.Columns.Add("TipoDesglose");
            dt.Columns.Add("Referencia");
            dt.Columns.Add("vencimiento");
            dt.Columns.Add("ImporteProveedorDesglose", typeof(decimal));
            dt.Columns.Add("ImporteSolicitud", typeof(decimal));
            dt.Columns.Add("ImporteCompra", typeof(decimal));
            dt.Columns.Add("Titulo");
            dt.Columns.Add("Resumen");
            dt.Columns.Add("Nombre");
            dt.Columns.Add("Empresa");
            dt.Columns.Add("Direccionn");
            dt.Columns.Add("Telefono");
            dt.Columns.Add("SumImporPagos", typeof(decimal));
            dt.Columns.Add("IdSolicitudN");
            dt.Columns.Add("EstatusSoli");
            dt.Columns.Add("ImporteFullSolicitudNc", typeof(decimal));
            string param1 = "";
            string param2 = "";
            DateTime param3 = new DateTime();
            DateTime param4 = new DateTime();
            DateTime param5 = new DateTime();
            DateTime param6 = new DateTime();
            DateTime param7 = new DateTime();
            string param8 = "";
            string param9 = "";
            string param10 = "";
            string param11 = "";
            decimal param12 = new decimal();
            string param13 = "";
            string param14 = "";
            DateTime param15 = new DateTime();
            decimal param16 = new decimal();
            decimal param17 = new decimal();
            decimal param18 = new decimal();
            string param19 = "";
            string param20 = "";
            string param21 = "";
            string param22 = "";
            string param23 = "";
            string param24 = "";
            decimal param26 = new decimal();
            int param27 = 0;
            string param28 = "";
            decimal param30 = new decimal();
            Nyx.Entities.GenPdf2s god = Nyx.DataLibrary.Data.DAComprobanteProveedor.GenReportedosidcom(id);

            int vivi = 0;
            for (int i = 0; i < god.Count; i++)
            {
                vivi = god[i].IdCompras;
                uint idCompra = Convert.ToUInt32(vivi);
                // Each purchase contributes its own rows; header fields repeat within a purchase
                // but may differ between purchases.
                Nyx.Entities.GenPdf2s god2 = Nyx.DataLibrary.Data.DAComprobanteProveedor.GenReportedosidcomprassolosolicitudaplicada(id, idCompra);
                for (int z = 0; z < god2.Count; z++)
                {
                    param1 = god2[0].FacturaPdf;
                    param2 = recibirhorahoy;
                    param3 = god2[0].FechaEntrega;
                    param4 = god2[0].FechaFactura;
                    param5 = god2[0].FechaProgramada;
                    param12 = god2[0].SaldoActualDes;
                    param14 = god2[0].Referenciapdf;
                    param15 = god2[0].vencimiento;
                    param18 = god2[0].ImporteCompra;
                    param19 = "Aplicación de la Solicitud de nota de crédito";
                    param20 = "La Solicitud fue aplicada a la facturas: ";
                    param21 = god2[0].Nombre;
                    param22 = "Comercializadora Ejemplo S.A. de C.V.";
                    param23 = "Calle Principal 100, Col. Centro, Ciudad Ejemplo, México C.P. 00000";
                    param24 = "Teléfono (000) 000-00-00";
                    param17 = god2[z].Importeproveedordesglose;
                    param16 = god2[z].Importeproveedordesglose;
                    param6 = god2[z].FechaDePago;
                    param7 = god2[z].FechanotaCredito;
                    param8 = god2[z].MetodoPagoDes;
                    param9 = god2[z].NombreBanco;
                    param10 = god2[z].Observacionessolicitud;
                    param11 = god2[z].ReferenciaDesglose;
                    param13 = god2[z].Tipodesglose;
                    param26 = god2[0].SumImporPagos;
                    param27 = god2[0].IdSolicitudN;
                    param28 = god2[0].EstatusSoli;
                    param30 = god2[0].ImporteFullSolicitudNc;
                    dt.Rows.Add(param1, param2, param3, param4, param5, param6, param7, param8, param9, param10, param11, param12, param13, param14, param15, param16, param17, param18, param19, param20, param21, param22, param23, param24, param26, param27, param28, param30);
                }
            }
            // As in the non-mail variant, no rows give the name "PDF" + recibirhorahoy + "0.pdf".
            if (!EsNombreArchivoValido("PDF" + param2 + param27.ToString() + ".pdf"))
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.BadRequest);
            CrystalDecisions.CrystalReports.Engine.ReportDocument rp;
            rp = new CrystalDecisions.CrystalReports.Engine.ReportDocument();
            string rutaRPT = Zeion.Helpers.ResourceHelper.GetAppSetting("APL.RPTPath").ToString();
            rp.Load(rutaRPT + "FinalProyectNyxSNCcopiaidc.rpt");
            System.Data.DataSet ds = new System.Data.DataSet();
            System.Data.DataTable dt2 = dt.Copy();
            dt2.TableName = "DataTable1";
            ds.Tables.Add(dt2);
            rp.SetDataSource(ds);
            string pUrl2 = Zeion.Helpers.ResourceHelper.GetAppSetting("CFD.PDFFormByKey").ToString();
            string ou = Zeion.Helpers.ResourceHelper.GetAppSetting("APL.PDFPath").ToString();
            string ruta = ou + "PDF" + param2 + param27.ToString() + ".pdf";
            string generapdf = "PDF" + param2 + param27.ToString() + ".pdf";
            rp.ExportToDisk(CrystalDecisions.Shared.ExportFormatType.PortableDocFormat, ruta);
            rp.Close();
            rp.Dispose();
            string param = generapdf;
            string strFilePath = Zeion.Helpers.ResourceHelper.GetAppSetting("APL.PDFPath").ToString() + param;
            System.IO.FileInfo pdfFile = new System.IO.FileInfo(strFilePath);
            Response.AddHeader("Content-Disposition", "attachment; filename=" + param);
            Response.ContentType = "application/octet-stream";
            Response.WriteFile(pdfFile.FullName);
            string cadena = emails;
            string[] words = cadena.Split(Zeion.Mail.MailManager._emailSeparator);
            // Mails go out one at a time in the order the addresses were listed.
            foreach (var word in words)
            {
                ApalachesFacturas.generacionfactura.clscfd.mandarcorreoSolicitud(Telnotra.Configuration.ConfigHelper.GetString("Nyx.Correo.Facturacion"), word, "smtp.gmail.com",
                    Telnotra.Configuration.ConfigHelper.GetString("Nyx.Correo.Facturacion"), Telnotra.Configuration.ConfigHelper.GetString("Nyx.Correo.Facturacion.Password"), param);
            }
            // Ending the response may end the request's thread, so it comes after the mails.
            Response.End();
            return null;
        }

        /// <summary>
        /// Loads the policy data for the branch and start date, lets ImprimePoliza produce a PDF
        /// whose returned name is joined to APL.PDFPath, and streams that file as an attachment.
        /// </summary>
        public ActionResult Poliza_Impresion(Nyx.Models.Cabpoliza cabecero)
        {
            System.Data.DataSet ds = Nyx.DataLibrary.BMCajas.Obtenervisualizarpoliza(cabecero.idsucursal, cabecero.fechainicial, 0);
            // The PDF is created by ImprimePoliza, not here; this action only relies on the
            // returned name to locate the file.
            string nombre1 = ApalachesFacturas.generacionfactura.clscfd.ImprimePoliza(ds, cabecero.idsucursal, cabecero.fechainicial, cabecero.Nombre);
            string strFilePath = Zeion.Helpers.ResourceHelper.GetAppSetting("APL.PDFPath").ToString() + nombre1;
            System.IO.FileInfo pdfFile = new System.IO.FileInfo(strFilePath);
            Response.AddHeader("Content-Disposition", "attachment; filename=" + nombre1);
            Response.ContentType = "application/octet-stream";
            Response.WriteFile(pdfFile.FullName);
            Response.End();
            return View("~/Views/cajas/Corte.cshtml", Models.UserProfile.Current);
        }
        /// <summary>
        /// Same flow as Poliza_Impresion for the supplier policy, keyed by date, account and
        /// reference, with the PDF produced by ImprimePolizaprov.
        /// </summary>
        public ActionResult Poliza_Impresionprov(Nyx.Models.Cabpolizaprov cabecero)
        {
            System.Data.DataSet ds = Nyx.DataLibrary.BMCajas.Obtenervisualizarpolizaprov( cabecero.fecha, cabecero.cuenta,cabecero.refere, 0);
            string nombre1 = ApalachesFacturas.generacionfactura.clscfd.ImprimePolizaprov(ds, cabecero.fecha, cabecero.cuenta, cabecero.refere);
            string strFilePath = Zeion.Helpers.ResourceHelper.GetAppSetting("APL.PDFPath").ToString() + nombre1;
            System.IO.FileInfo pdfFile = new System.IO.FileInfo(strFilePath);
            Response.AddHeader("Content-Disposition", "attachment; filename=" + nombre1);
            Response.ContentType = "application/octet-stream";
            Response.WriteFile(pdfFile.FullName);
            Response.End();
            return View("~/Views/cajas/Corte.cshtml", Models.UserProfile.Current);
        }

        /// <summary>
        /// Repeats the delivery walk of FacturasTraslado and returns the default view when no
        /// zero-cost transfer is found. It never creates or stamps a voucher: when one exists with
        /// a PDF name, FACTURAdatos is called with true in the third position and the file it names
        /// is streamed; otherwise the delivery report is returned.
        /// </summary>
        public ActionResult FacturasConcosto(uint id)
        {
            var passport = ZeionMembershipManager.GetCurrentPassport();

            OrdenTransporte orden = DataLibrary.BMDistribucion.ObtenerOrdenTransporte(id);
            EntregasOrigen origenes = new EntregasOrigen();
            Dictionary<string, Entrega> cacheEntregas = new Dictionary<string, Entrega>();

            EntregaArticulos articulos = new EntregaArticulos();
            string key;
            bool traslados = false;

            if (orden != null)
            {
                foreach (EntregaOrigen entrega in orden.Entregas)
                {
                    if (entrega.Cantidad < 1)
                        continue;

                    if (entrega.SucursalOrigen == null)
                        entrega.SucursalOrigen = DataLibrary.BMSucursales.ObtenerSucursal(entrega.IdSucursal);

                    if (entrega.Tipo == TipoEntrega.Traspaso && entrega.SucursalDestino == null)
                        entrega.SucursalDestino = DataLibrary.BMSucursales.ObtenerSucursal(entrega.IdSucursalSolicita);

                    articulos.Add(new EntregaArticulo()
                    {
                        Cantidad = entrega.Cantidad,
                        Descripcion = entrega.Descripcion,
                        IdOrigen = entrega.IdOrigen,
                        Origen = entrega.Origen,
                        Sucursal = entrega.SucursalOrigen
                    });
                    // As in FacturasTraslado, one zero-cost transfer among the counted deliveries
                    // is enough to go on to the voucher lookup.
                    if (entrega.Origen == TipoOrigenEntrega.TrasladoSinCosto)
                    {
                        traslados = true;

                    }
                    key = $"{entrega.Origen}-{entrega.IdOrigen}";
                    if (!cacheEntregas.ContainsKey(key))
                    {
                        cacheEntregas.Add(key, entrega);
                        origenes.Add(entrega);
                    }

                    if (entrega.Origen == TipoOrigenEntrega.Venta)
                    {
                        if (entrega.Cliente == null)
                            entrega.Cliente = DataLibrary.BMDistribucion.ObtenerClientePorEntrega(entrega.Id);
                    }
                }
            }
            if (!traslados)
            {
                return View();
            }

            EmisionComprobante resutd = DataLibrary.Data.DAComprobantes.ObtenerParaEmitirTraslado(id);
            // With no voucher yet, nothing is created here and the delivery report below is
            // returned.
            if (resutd == null)
            {              
               
            }
            else
            {
                // Issued: the copy with cost that the service prints ("Rep" + its PDF's name) is sent; not issued yet: nothing to send.
                if (resutd.NombrePDF != "")
                {
                    // Here the third argument is true, where FacturasTraslado passes false; the
                    // file streamed is the one named in the returned object, not resutd.NombrePDF.
                    EmisionComprobante datosComprobanteFactura = ApalachesFacturas.generacionfactura.clscfd.FACTURAdatos(resutd, false, true, orden, "0");
                    string pathPDFFile3 = Zeion.Helpers.ResourceHelper.GetAppSetting("APL.PDFPath").ToString() + datosComprobanteFactura.NombrePDF;
                    System.IO.FileInfo pdfFile3 = new System.IO.FileInfo(pathPDFFile3);
                    Response.AddHeader("Content-Disposition", "attachment; filename=" + datosComprobanteFactura.NombrePDF);
                    Response.ContentType = "application/octet-stream";
                    Response.WriteFile(pdfFile3.FullName);
                    Response.End();
                }
            }
            // Reached whenever no PDF was streamed, with the same data and parameters as
            // EntregaMercancia.
            Nyx.Reports.Distribucion.EntregaMercancia reporte = new Reports.Distribucion.EntregaMercancia();

            reporte.DataSource = origenes;
            reporte.srptDetalleMercancia.Report.DataSource = articulos;
            AgregarParametrosGenericos(reporte);
            reporte.ReportParameters["IdOrden"].Value = id.ToString();
            return View("Visor", reporte);
        }



    }
}
