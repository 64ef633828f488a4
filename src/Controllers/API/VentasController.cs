/*
 * Exposes sales operations as Web API actions: setup data for a sale screen, reading, listing and
 * saving sales and their lines, deliveries and cancellations, with a tracking view that gathers
 * related records. Most actions pass their arguments to the BMVentas business layer and return its
 * result, turning a false save result into null. ProcesarCancelacion first saves the cancellation,
 * then voids the sale's stamped receipts through the generacionfactura call, which needs each
 * receipt's total read from its XML file by ObtenerTotalfacturaxml, and only then runs the local
 * cancellation. ObtenerClientescredierp instead calls a SOAP client and copies the address fields
 * it returns. The controller holds no fields; every action works only on its arguments and the
 * business layer.
 */
using Nyx.DataLibrary;
using Nyx.Entities;
using Nyx.Helpers;
using Nyx.Models;
using Nyx.Properties;
using Telnotra.Helpers;
using TorrevelFacturas;
using Telnotra.Security;
using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Mail;
using System.Web;
using System.Web.Http;

using System.Xml;
using Cancelacion = Nyx.Entities.Cancelacion;
using TorrevelFacturas.WebserviceCrediErp;

namespace Nyx.Controllers.API
{
    /// <summary>
    /// The authorization attribute on the class covers every action below, and each action is
    /// exposed under the name given in its ActionName attribute.
    /// </summary>
    [TelnotraAuthorizeAPI]
    public class VentasController : ApiController
    {
        [HttpGet]
        [System.Web.Http.ActionName("ObtenerInformacionVentas")]
        public VentaInitModel ObtenerInformacionVentas(uint idSucursal, TipoVenta tipoVenta)
        {
            Sucursal sucursal = BMSucursales.ObtenerSucursal(idSucursal);
            if (sucursal == null)
                throw new ApplicationException(Resources.SucursalNoLocalizada);

            if (tipoVenta == TipoVenta.Venta && sucursal.TipoVenta == TipoVentaSucursal.Apartados)
                throw new ApplicationException(Resources.SucursalModoVentaNoPermitido);
            if ((tipoVenta == TipoVenta.Apartado || tipoVenta == TipoVenta.Cotizacion) && sucursal.TipoVenta == TipoVentaSucursal.Ventas)
                throw new ApplicationException(Resources.SucursalModoVentaNoPermitido);

            // Stays 0 and is passed to the policy lookup, so policies are chosen by branch and
            // policy type only, with a zero company id.
            uint idRazonSocial = 0;

            TipoPolitica tipoPolitica = TipoPolitica.Ninguna;
            // A Venta maps to the Credito policy type, not to a policy type of its own. Any
            // TipoVenta value other than the three cases leaves Ninguna and is rejected just
            // below.
            switch (tipoVenta)
            {
                case TipoVenta.Cotizacion:
                    tipoPolitica = TipoPolitica.Cotizacion;
                    break;
                case TipoVenta.Venta:
                    tipoPolitica = TipoPolitica.Credito;
                    break;
                case TipoVenta.Apartado:
                    tipoPolitica = TipoPolitica.Apartado;
                    break;
            }
            if (tipoPolitica == TipoPolitica.Ninguna)
                throw new ApplicationException(Resources.TipoVentaNoAceptable);

            // The seller id comes from the employee in the current session. Catalogs are limited
            // to Vigente records, and the address is the branch's billing address.
            return
                new VentaInitModel
                {
                    IdVendedor = BMPersonal.ObtenerIdEmpleadoEnSesion(),
                    Sucursales = BMSucursales.ObtenerSucursales(Status.Vigente),
                    Regiones = BMSucursales.ObtenerRegiones(Status.Vigente),
                    Politicas = BMPoliticas.ObtenerPoliticasVigentesPorSucursal(idSucursal, idRazonSocial, tipoPolitica),
                    Paises = BMCommon.ObtenerPaises(Status.Vigente),
                    Empleados = BMPersonal.ObtenerEmpleadosPorSucursal(idSucursal),
                    Direccion = BMCommon.ObtenerDireccion(sucursal.IdDireccionFacturacion)
                };
        }

        [HttpGet]
        [System.Web.Http.ActionName("ObtenerVenta")]
        public Venta ObtenerVenta(uint id)
        {
            return BMVentas.ObtenerVenta(id);
        }

        [HttpGet]
        [System.Web.Http.ActionName("ObtenerInfoVenta")]
        public InfoVentaModel ObtenerInfoVenta(uint id, bool incluirDirecciones)
        {
            // Returns null when the sale does not exist, so callers must handle a null model
            // rather than an exception.
            Venta registro = BMVentas.ObtenerVenta(id);
            if (registro == null)
                return null;

            Articulos articulos = new Articulos();
            // Runs one article lookup per detail line, so an article that appears on two lines is
            // fetched twice.
            foreach (DetalleVenta detalle in registro.Detalle)
            {
                articulos.Add(BMArticulos.ObtenerArticulo(detalle.IdArticulo));
            }

            // Needs Cliente and RazonSocial to come back already loaded on the sale, because their
            // address lists are set directly on those objects.
            if (incluirDirecciones)
            {
                registro.Cliente.Direcciones = BMCommon.ObtenerLugaresPorCliente(registro.IdCliente, Status.Vigente);
                registro.RazonSocial.Direcciones = BMCommon.ObtenerLugaresPorRazonSocial(registro.IdRazonSocial, Status.Vigente);
            }

            InfoVentaModel model =
                new InfoVentaModel
                {
                    Venta = registro,
                    Articulos = articulos,
                    Pagos = BMCajas.ObtenerPagosPorVenta(id)
                };

            return model;
        }

        [HttpGet]
        [System.Web.Http.ActionName("ObtenerRastreoVenta")]
        public InfoVentaModel ObtenerRastreoVenta(uint id)
        {
            Venta registro = BMVentas.ObtenerVenta(id);
            if (registro == null)
                return null;
            // The sale id and the Ventas origin are the only specific criteria. The other
            // arguments get zero, "0", DateTime.MinValue or Ninguno values.
            Comprobantes Listacomprobantes = BMCajas.ObtenerComprobantes(TipoComprobante.Ninguno, 0, id, 0, 0, "0", 0, DateTime.MinValue, DateTime.MinValue, OrigenComprobante.Ventas, StatusComprobante.Ninguno, 0, 0);
            OrdenesTransporte ordenesTransporte = null;
            EntregasOrden entregasOrden = null;
            // Transport orders are looked up only while the sale is PorEntregar; for any other
            // status both OrdenesTransporte and Entregas stay null in the model.
            if (registro.Status == StatusVenta.PorEntregar)
            {
                ordenesTransporte = BMDistribucion.ObtenerOrdenesTransportePorOrigen(TipoOrigenEntrega.VentaAEntregar, id);
                if (ordenesTransporte.Count > 0)
                {
                    foreach (OrdenTransporte ordenTransporte in ordenesTransporte)
                    {
                        // Loads the driver from the personnel layer only when the order came back
                        // without one, so a driver already present is not fetched twice.
                        if (ordenTransporte.Chofer == null)
                            ordenTransporte.Chofer = BMPersonal.ObtenerEmpleado(ordenTransporte.IdChofer);
                    }
                    // Deliveries are fetched only when at least one transport order exists, so a
                    // sale to deliver with no orders still returns a null Entregas.
                    entregasOrden = BMDistribucion.ObtenerEntregasConOrdenTransporte(TipoOrigenEntrega.VentaAEntregar, id);
                }
            }

            // Cancellations are limited to PorProcesar status, and the last flag is true here,
            // while the listing actions below pass false. Each stock query uses the Venta origin,
            // Entrada movement and Pendiente status with zero article and branch ids.
            InfoVentaModel model =
                new InfoVentaModel
                {
                    Venta = registro,
                    Pagos = BMCajas.ObtenerPagosPorVenta(id),
                    Comprobantes = Listacomprobantes,
                    OrdenesTransporte = ordenesTransporte,
                    Entregas = entregasOrden,
                    Cancelaciones =
                        BMVentas.ObtenerCancelaciones(
                            id,
                            DateTime.MinValue,
                            DateTime.MinValue,
                            StatusCancelacion.PorProcesar,
                            0,
                            0,
                            true
                        ),
                    MovimientosFisicos =
                        BMAlmacenes.ObtenerExistenciaFisica(
                            new ExistenciaFisica
                            {
                                Origen = TipoOrigenFisico.Venta,
                                IdOrigen = id,
                                Movimiento = TipoMovimiento.Entrada,
                                Motivo = MotivoFisico.Desconocido,
                                IdArticulo = 0,
                                IdSucursal = 0,
                                IdReferencia = 0,
                                Status = StatusMovimientoFisico.Pendiente
                            },
                            DateTime.MinValue,
                            DateTime.MinValue,
                            0,
                            0
                        ),
                    MovimientosDisponibles =
                        BMAlmacenes.ObtenerExistenciaDisponible(
                            new ExistenciaDisponible
                            {
                                Origen = TipoOrigenFisico.Venta,
                                IdOrigen = id,
                                Movimiento = TipoMovimiento.Entrada,
                                Motivo = MotivoFisico.Desconocido,
                                IdArticulo = 0,
                                IdSucursal = 0,
                                Status = StatusMovimientoDisponible.Pendiente
                            },
                            0,
                            0
                        ),
                    MovimientosFiscales =
                        BMAlmacenes.ObtenerExistenciaFiscal(
                            new ExistenciaFiscal
                            {
                                Origen = TipoOrigenFiscal.Venta,
                                IdOrigen = id,
                                Movimiento = TipoMovimiento.Entrada,
                                Motivo = MotivoFiscal.Desconocido,
                                IdArticulo = 0,
                                Status = StatusMovimiento.Pendiente
                            },
                            0,
                            0
                        )
                };

            return model;
        }

        [HttpPost]
        [System.Web.Http.ActionName("ObtenerVentas")]
        public Ventas ObtenerVentas(VentaModel opciones)
        {
            // The filter fields live on opciones.Venta, so it must be set. Folio range, date
            // range, ConSaldo and paging come from the model itself.
            var registro = opciones.Venta;
            return BMVentas.ObtenerVentas(
                opciones.FolioInicial,
                opciones.FolioFinal,
                registro.IdCliente,
                registro.IdRazonSocial,
                registro.IdDireccion,
                registro.IdPolitica,
                opciones.FechaInicial,
                opciones.FechaFinal,
                registro.IdSucursal,
                registro.IdVendedor,
                registro.Facturada,
                registro.Cobrada,
                opciones.ConSaldo,
                registro.Tipo,
                registro.Status,
                opciones.Pagina,
                opciones.Registros
            );
        }

        [HttpPost]
        [System.Web.Http.ActionName("ObtenerClientescredierp")]
        public ClientesCrediErp ObtenerClientescredierp(ClientesCrediErp opciones)
        {
            // Fills the request's auth header and the four name parts from the input, then calls
            // the SOAP service synchronously on this request thread.
            ClientesCrediErp cliente = new ClientesCrediErp();
            WSNyxCrediErpSoapClient proxyinformacion = new WSNyxCrediErpSoapClient();
            wsInformacionOriginacionRequest informacionsolicitud = new wsInformacionOriginacionRequest();
            informacionsolicitud.AuthHeader = new AuthHeader();
            informacionsolicitud.Input = new InformacionOriginacion();
            informacionsolicitud.AuthHeader.UsuarioNombre = "USUARIO_SERVICIO";
            informacionsolicitud.AuthHeader.UsuarioClave = "CLAVE_SERVICIO";
            informacionsolicitud.Input.sApellidoPaterno = opciones.Paterno;
            informacionsolicitud.Input.sApellidoMaterno = opciones.Materno;
            informacionsolicitud.Input.sPrimerNombre = opciones.Nombre;
            informacionsolicitud.Input.sSegundoNombre = opciones.SegundoNombre;
            WSInformacion informacion = proxyinformacion.wsInformacionOriginacion(informacionsolicitud.AuthHeader, informacionsolicitud.Input);


            // Copies the prospect id and eight address fields into a new object. Every other value
            // in the input and in the service reply is left out of the result.
            cliente.nidprospecto = informacion.nIdProspecto;
            cliente.Scalle = informacion.sCalle;
            cliente.Scolonia = informacion.sColonia;
            cliente.Scp = informacion.sCP;
            cliente.Sestadolug = informacion.sEstadoLug;
            cliente.SMunicipio = informacion.sMunicipio;
            cliente.Snumeroint = informacion.sNroInt;
            cliente.Snumext = informacion.sNroExt;
            cliente.Sestado = informacion.sEstado;

            return cliente;
        }




        [HttpPost]
        [System.Web.Http.ActionName("ObtenerVentasParaCobranza")]
        public Ventas ObtenerVentasParaCobranza(VentaModel opciones)
        {
            // Takes the same filter shape as ObtenerVentas but runs the business layer's
            // collection query.
            var registro = opciones.Venta;
            return BMVentas.ObtenerVentasParaCobranza(
                opciones.FolioInicial,
                opciones.FolioFinal,
                registro.IdCliente,
                registro.IdRazonSocial,
                registro.IdDireccion,
                registro.IdPolitica,
                opciones.FechaInicial,
                opciones.FechaFinal,
                registro.IdSucursal,
                registro.IdVendedor,
                registro.Facturada,
                registro.Cobrada,
                opciones.ConSaldo,
                registro.Tipo,
                registro.Status,
                opciones.Pagina,
                opciones.Registros
            );
        }

        [HttpPost]
        [System.Web.Http.ActionName("ObtenerVentasParaDistribucion")]
        public Ventas ObtenerVentasParaDistribucion(VentaModel opciones)
        {
            // Unlike the two listings above, this query takes no folio range and no ConSaldo flag.
            var registro = opciones.Venta;
            return BMVentas.ObtenerVentasParaDistribucion(
                registro.IdCliente,
                registro.IdRazonSocial,
                registro.IdDireccion,
                registro.IdPolitica,
                opciones.FechaInicial,
                opciones.FechaFinal,
                registro.IdSucursal,
                registro.IdVendedor,
                registro.Facturada,
                registro.Cobrada,
                registro.Tipo,
                registro.Status,
                opciones.Pagina,
                opciones.Registros
            );
        }

        [HttpGet]
        [System.Web.Http.ActionName("ObtenerVentasPendientesAutorizacion")]
        public Ventas ObtenerVentasPendientesAutorizacion(uint idSucursal)
        {
            return BMVentas.ObtenerVentasPendientesAutorizacion(idSucursal);
        }

        [HttpGet]
        [System.Web.Http.ActionName("ObtenerVentasConSaldo")]
        public Ventas ObtenerVentasConSaldo(uint idSucursal, DateTime fechaInicial, DateTime fechaFinal)
        {
            return BMVentas.ObtenerVentasConSaldo(idSucursal, fechaInicial, fechaFinal);
        }

        [HttpPost]
        [System.Web.Http.ActionName("GuardarVenta")]
        public Venta GuardarVenta(Venta registro, Int32 regimenfiscal)
        {
            // On a successful save, fills in Cliente and RazonSocial when the caller left them
            // empty. Ids of 0 or 1 are skipped, so a sale with IdCliente 1 is returned with
            // Cliente still null. The same instance that was sent in is returned.
            if (BMVentas.GuardarVenta(registro, regimenfiscal))
            {
                if (registro.Cliente == null && registro.IdCliente > 1)
                    registro.Cliente = BMCommon.ObtenerCliente(registro.IdCliente);
                if (registro.RazonSocial == null && registro.IdRazonSocial > 1)
                    registro.RazonSocial = BMCommon.ObtenerRazonSocial(registro.IdRazonSocial);
                return registro;
            }
            else
                return null;
        }

        [HttpGet]
        [System.Web.Http.ActionName("CancelarVenta")]
        public bool CancelarVenta(uint id)
        {
            return BMVentas.CancelarVenta(id);
        }

        [HttpGet]
        [System.Web.Http.ActionName("ProcesarVenta")]
        public Venta ProcesarVenta(uint id)
        {
            // Logs any failure and rethrows with a bare throw, which keeps the original stack
            // trace for the API's error response.
            try
            {
                return BMVentas.ProcesarVenta(id);
            }
            catch (Exception ex)
            {
                Telnotra.Log.LogManager.Log(ex);
                throw;
            }
        }

        [HttpGet]
        [System.Web.Http.ActionName("FinalizarApartado")]
        public Venta FinalizarApartado(uint id)
        {
            try
            {
                // On success the sale is read again, so the response shows its state after the
                // layaway is finished. A false result returns null.
                if (BMVentas.FinalizarApartado(id))
                    return BMVentas.ObtenerVenta(id);
                else
                    return null;
            }
            catch (Exception ex)
            {
                Telnotra.Log.LogManager.Log(ex);
                throw;
            }
        }

        [HttpGet]
        [System.Web.Http.ActionName("CambiarPolitica")]
        public VentaPoliticaModel CambiarPolitica(uint idVenta, uint idPolitica, Int32 regimenfiscal)
        {
            // These start null and are filled through the ref arguments of CambiarPolitica. When
            // idVenta is 0 the call is skipped and all four model properties are null.
            FormaCredito forma = null;
            Plazo plazo = null;
            Periodo periodo = null;
            // Object initializer assignments run in the order written, so Venta must stay first:
            // Forma, Plazo and Periodo are read only after the call has set them.
            return
                new VentaPoliticaModel
                {
                    Venta = idVenta > 0 ? BMVentas.CambiarPolitica(idVenta, regimenfiscal, idPolitica, ref forma, ref plazo, ref periodo) : null,
                    Forma = forma,
                    Plazo = plazo,
                    Periodo = periodo
                };
        }

        [HttpGet]
        [System.Web.Http.ActionName("ObtenerDetalleVenta")]
        public DetalleVenta ObtenerDetalleVenta(uint id)
        {
            return BMVentas.ObtenerDetalleVenta(id);
        }

        [HttpGet]
        [System.Web.Http.ActionName("ObtenerDetalleVentaPorArticulo")]
        public DetalleVenta ObtenerDetalleVentaPorArticulo(uint idVenta, uint idArticulo)
        {
            return BMVentas.ObtenerDetalleVentaPorArticulo(idVenta, idArticulo);
        }

        [HttpGet]
        [System.Web.Http.ActionName("ObtenerDetallesPorVenta")]
        public DetallesVenta ObtenerDetallesPorVenta(uint idVenta)
        {
            return BMVentas.ObtenerDetallesPorVenta(idVenta);
        }

        [HttpPost]
        [System.Web.Http.ActionName("GuardarDetalleVenta")]
        public VentaModel GuardarDetalleVenta(VentaModel opciones)
        {
            // Passes 0 as the second argument and, on success, echoes the same model back to the
            // caller.
            if (BMVentas.GuardarDetalleVenta(
                    opciones.Venta,
                    0,
                    opciones.Detalle
                )
            )
                return opciones;
            else
                return null;
        }

        [HttpGet]
        [System.Web.Http.ActionName("CancelarDetalleVenta")]
        public bool CancelarDetalleVenta(uint id, uint cantidad)
        {
            return BMVentas.CancelarDetalleVenta(id, cantidad);
        }

        [HttpGet]
        [System.Web.Http.ActionName("ObtenerEntrega")]
        public Entrega ObtenerEntrega(uint id)
        {
            return BMVentas.ObtenerEntrega(id);
        }

        [HttpGet]
        [System.Web.Http.ActionName("ObtenerEntregasPorArticulo")]
        public Entregas ObtenerEntregasPorArticulo(uint idVenta, uint idArticulo)
        {
            return BMVentas.ObtenerEntregasPorArticulo(idVenta, idArticulo);
        }

        [HttpGet]
        [System.Web.Http.ActionName("ObtenerEntregasPorVenta")]
        public Entregas ObtenerEntregasPorVenta(uint idVenta)
        {
            return BMVentas.ObtenerEntregasPorVenta(idVenta);
        }

        [HttpGet]
        [System.Web.Http.ActionName("ObtenerEntregasPorVentas")]
        public Entregas ObtenerEntregasPorVentas(uint[] ids)
        {
            // When model binding leaves ids null, the first query-string value is parsed into the
            // id array, whatever its key. With an empty query string, null goes on to the business
            // layer.
            if (ids == null && HttpContext.Current.Request.QueryString.Count > 0)
                ids = HttpContext.Current.Request.QueryString[0].FromStringToUIntArray();

            return BMVentas.ObtenerEntregasPorVentas(ids);
        }

        [HttpPost]
        [System.Web.Http.ActionName("ProcesarEntregas")]
        public Venta ProcesarEntregas(Venta venta)
        {
            // Processes the deliveries carried on the sale, passing 0 as the second argument. On
            // success it calls the ObtenerVenta overload that takes the sale object, ignores its
            // return value, and returns the same instance.
            if (BMVentas.ProcesarEntregas(venta, 0, venta.Entregas))
            {
                BMVentas.ObtenerVenta(venta);
                return venta;
            }
            else
                return null;
        }

        [HttpGet]
        [System.Web.Http.ActionName("CancelarEntrega")]
        public bool CancelarEntrega(uint id)
        {
            return BMVentas.CancelarEntrega(id);
        }

        [HttpGet]
        [System.Web.Http.ActionName("ObtenerCancelacion")]
        public Cancelacion ObtenerCancelacion(uint id)
        {
            // Loads the sale onto the cancellation only when it came back without one. A missing
            // cancellation returns null.
            Cancelacion cancelacion = BMVentas.ObtenerCancelacion(id);
            if (cancelacion != null)
            {
                if (cancelacion.Venta == null)
                    cancelacion.Venta = BMVentas.ObtenerVenta(cancelacion.IdVenta);
            }
            return cancelacion;
        }

        [HttpGet]
        [System.Web.Http.ActionName("ObtenerCancelacionDacion")]
        public Cancelacion ObtenerCancelacionDacion(uint id)
        {
            // Follows the same steps as ObtenerCancelacion, using the dacion lookup.
            Cancelacion cancelacion = BMVentas.ObtenerCancelacionDacion(id);
            if (cancelacion != null)
            {
                if (cancelacion.Venta == null)
                    cancelacion.Venta = BMVentas.ObtenerVenta(cancelacion.IdVenta);
            }
            return cancelacion;
        }

        [HttpPost]
        [System.Web.Http.ActionName("ObtenerCancelaciones")]
        public Cancelaciones ObtenerCancelaciones(CancelacionesModel opciones)
        {
            // Passes false as the last flag, whereas the tracking view passes true.
            return BMVentas.ObtenerCancelaciones(
                opciones.IdVenta,
                opciones.FechaInicial,
                opciones.FechaFinal,
                opciones.Status,
                opciones.Pagina,
                opciones.Registros,
                false
            );
        }

        [HttpPost]
        [System.Web.Http.ActionName("ObtenerCancelacionesDacion")]
        public Cancelaciones ObtenerCancelacionesDacion(CancelacionesModel opciones)
        {
            // Filters and pages the same way as ObtenerCancelaciones, but uses the dacion query.
            return BMVentas.ObtenerCancelacionesDacion(
                opciones.IdVenta,
                opciones.FechaInicial,
                opciones.FechaFinal,
                opciones.Status,
                opciones.Pagina,
                opciones.Registros,
                false
            );
        }

        [HttpPost]
        [System.Web.Http.ActionName("GuardarCancelacion")]
        public Cancelacion GuardarCancelacion(Cancelacion registro)
        {
            if (BMVentas.GuardarCancelacion(registro))
                return registro;
            else
                return null;
        }

        [HttpPost]
        [System.Web.Http.ActionName("GuardarCancelacionDacion")]
        public Cancelacion GuardarCancelacionDacion(Cancelacion registro)
        {
            if (BMVentas.GuardarCancelacionDacion(registro))
                return registro;
            else
                return null;
        }

        [HttpGet]
        [System.Web.Http.ActionName("CancelarCancelacion")]
        public bool CancelarCancelacion(uint id)
        {
            return BMVentas.CancelarCancelacion(id);
        }
        /// <summary>
        /// Reads the Total attribute of the cfdi:Comprobante element in an XML file stored under
        /// the folder named by the APL.XMLPath setting. Only the file name is used to find the
        /// file.
        /// </summary>
        public decimal ObtenerTotalfacturaxml(uint id, string namexml)
        {
            decimal Total;

            var xml = new XmlDocument();
            string LigaTicket = ResourceHelper.GetAppSetting("APL.XMLPath").ToString();
            // Appending "x" makes GetDirectoryName return the setting's folder even when the
            // setting ends in a separator. For example, "/data/xml/" becomes "/data/xml/x", which
            // gives "/data/xml", and the separator is then added back.
            string rutaBase = Path.GetDirectoryName(Path.GetFullPath(LigaTicket + "x"));
            if (!rutaBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
                rutaBase += Path.DirectorySeparatorChar;
            string rutaArchivo = Path.GetFullPath(LigaTicket + namexml);
            // The name is joined to the setting and resolved to a full path, which must stay
            // inside the base folder. For example, "../other.xml" resolves to "/data/other.xml",
            // does not start with "/data/xml/", and throws ArgumentException. The comparison
            // ignores case.
            if (!rutaArchivo.StartsWith(rutaBase, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Nombre de archivo XML no válido.", "namexml");
            xml.Load(rutaArchivo);
            XmlNodeList Complemento;
            // When there is no matching element the result is 0. When there are several, the loop
            // overwrites the total each time, so the last one wins.
            Complemento = xml.GetElementsByTagName("cfdi:Comprobante");
            Total = 0;
            if (Complemento.Count > 0)
            {
                foreach (XmlElement comprobante in Complemento)
                {
                    // Convert.ToDecimal parses with the current culture and throws FormatException
                    // when the attribute is missing, because VarXml then returns an empty string.
                    Total = Convert.ToDecimal(VarXml(comprobante, "Total"));
                }
            }

            return Total;
        }
        /// <summary>
        /// Returns the attribute's value, or an empty string when the element has no such
        /// attribute.
        /// </summary>
        public static string VarXml(XmlElement xAtt, string strVar)
        {
            string XmlVar = xAtt.GetAttribute(strVar);
            if (XmlVar == null)
            {
                XmlVar = "";
            }
            return XmlVar;
        }
        [HttpPost]
        [System.Web.Http.ActionName("ProcesarCancelacion")]
        public Cancelacion ProcesarCancelacion(Cancelacion registro)
        {
            if (BMVentas.GuardarCancelacion(registro))
            {
                uint idCancelacion = registro.Id;
                Cancelacionordenesverificar CancelacionOrdenesverificar = BMVentas.Obtener_Siestaentrega(registro.IdVenta, null);
                // A non-empty order list stops the process before any receipt is voided.
                if (CancelacionOrdenesverificar.ordenes != "")
                {
                    throw new Telnotra.Exceptions.TelnotraException("No es posible procesar esta cancelación, ya que la venta esta atendida en la orden de transporte:" + "");
                }
                CancelacionTipodifs CancelacionTipodifs = BMVentas.ObtenerCancelacion_tipo(idCancelacion, registro.IdVenta, null);
                // Receipts are voided only when this check returns no entries. Otherwise
                // processing skips straight to the local cancellation.
                if (CancelacionTipodifs.Count == 0)
                {
                    // Only receipts in Timbrado status for this sale are selected.
                    Comprobantes Listacomprobantes = BMCajas.ObtenerComprobantes(TipoComprobante.Ninguno, 0, registro.IdVenta, 0, 0, string.Empty, 0, DateTime.MinValue, DateTime.MinValue, OrigenComprobante.Ventas, StatusComprobante.Timbrado, 0, 0);
                    timbrecanceladoMasivo timbrecanceladoMasivo = new timbrecanceladoMasivo();
                    timbrecanceladoMasivos timbrecanceladoMasivos = new timbrecanceladoMasivos(10);
                    if (Listacomprobantes.Count > 0)
                    {
                        // With a single receipt, its status message is saved whatever the result.
                        // A code other than "Cancelado" throws with the service's message, and
                        // only a confirmed void marks the local stamp cancelled.
                        if (Listacomprobantes.Count == 1)
                        {
                            Timbre registrotimbre = Nyx.DataLibrary.Data.DAComprobantes.ObtenerTimbre(Listacomprobantes[0].Id, null);
                            timbrecancelado timbrecancelados = generacionfactura.clscfd.CANCELARTIMBRENuevo(registrotimbre.UUID, Listacomprobantes[0].RFC, ObtenerTotalfacturaxml(Listacomprobantes[0].Id, Listacomprobantes[0].NombreXML), "", "");
                            if (timbrecancelados.codigo != "Cancelado")
                            {
                                registro.mensaje = timbrecancelados.mensaje;
                                Nyx.DataLibrary.Data.DACancelaciones.Guardarestatussat(registro, null, null);
                                throw new Telnotra.Exceptions.TelnotraException(timbrecancelados.mensaje);
                            }
                            else
                            {
                                registro.mensaje = timbrecancelados.mensaje;
                                Nyx.DataLibrary.Data.DACancelaciones.Guardarestatussat(registro, null, null);
                                Nyx.DataLibrary.Data.DAComprobantes.CancelarTimbre(Listacomprobantes[0].Id, 1u, null, null);
                            }
                        }
                        else
                        {
                            // With several receipts, every void is requested before any result is
                            // checked, so one failure does not stop the calls that follow.
                            // NominaTrabajo receipts are handled in a second pass, after all the
                            // others.
                            foreach (Comprobante comprobante2 in Listacomprobantes)
                            {
                                if (comprobante2.Tipo != TipoComprobante.NominaTrabajo)
                                {
                                    Timbre registrotimbre = Nyx.DataLibrary.Data.DAComprobantes.ObtenerTimbre(comprobante2.Id, null);
                                    decimal facturatotal_xml = ObtenerTotalfacturaxml(comprobante2.Id, comprobante2.NombreXML);
                                    // The XML total is still read, so the file must be present,
                                    // but a credit note is sent with a total of 0.
                                    if (comprobante2.Tipo == TipoComprobante.NotaCredito)
                                    {
                                        facturatotal_xml = 0;
                                    }
                                    timbrecancelado timbrecancelados = generacionfactura.clscfd.CANCELARTIMBRENuevo(registrotimbre.UUID, comprobante2.RFC, facturatotal_xml, "", "");
                                    timbrecanceladoMasivo = new timbrecanceladoMasivo();
                                    timbrecanceladoMasivo.idcomprobante = timbrecancelados.idcomprobante;
                                    timbrecanceladoMasivo.mensaje = timbrecancelados.mensaje;
                                    timbrecanceladoMasivo.codigo = timbrecancelados.codigo;
                                    timbrecanceladoMasivos.Add(timbrecanceladoMasivo);
                                }
                            }
                            foreach (Comprobante comprobante2 in Listacomprobantes)
                            {
                                if (comprobante2.Tipo == TipoComprobante.NominaTrabajo)
                                {
                                    Timbre registrotimbre = Nyx.DataLibrary.Data.DAComprobantes.ObtenerTimbre(comprobante2.Id, null);
                                    timbrecancelado timbrecancelados = generacionfactura.clscfd.CANCELARTIMBRENuevo(registrotimbre.UUID, comprobante2.RFC, ObtenerTotalfacturaxml(comprobante2.Id, comprobante2.NombreXML), "", "");
                                    timbrecanceladoMasivo = new timbrecanceladoMasivo();
                                    timbrecanceladoMasivo.idcomprobante = timbrecancelados.idcomprobante;
                                    timbrecanceladoMasivo.mensaje = timbrecancelados.mensaje;
                                    timbrecanceladoMasivo.codigo = timbrecancelados.codigo;
                                    timbrecanceladoMasivos.Add(timbrecanceladoMasivo);
                                }
                            }
                            // True when any receipt came back with a code other than "Cancelado",
                            // so one failed void marks the whole batch as failed.
                            bool resultado = timbrecanceladoMasivos.Exists((timbrecanceladoMasivo L) => L.codigo != "Cancelado");
                            if (!resultado)
                            {
                                registro.mensaje = "Cfdi cancelados en su totalidad";
                                Nyx.DataLibrary.Data.DACancelaciones.Guardarestatussat(registro, null, null);
                                // As with a single invoice, each local stamp is marked cancelled once
                                // the service confirmed its void.
                                foreach (Comprobante comprobante2 in Listacomprobantes)
                                    Nyx.DataLibrary.Data.DAComprobantes.CancelarTimbre(comprobante2.Id, 1u, null, null);
                            }
                            else
                            {
                                registro.mensaje = "Error al cancelar";
                                Nyx.DataLibrary.Data.DACancelaciones.Guardarestatussat(registro, null, null);
                                // Any failure stops the process after the status message is saved.
                                throw new Telnotra.Exceptions.TelnotraException("En proceso");
                            }
                        }
                    }
                }
                // Returns the cancellation as stored after processing, or null when processing
                // reports false.
                if (BMVentas.ProcesarCancelacion(idCancelacion))
                {
                    return BMVentas.ObtenerCancelacion(idCancelacion);
                }
                return null;
            }
            else
                return null;
        }

        [HttpPost]
        [System.Web.Http.ActionName("ProcesarCancelacionDacion")]
        public Cancelacion ProcesarCancelacionDacion(Cancelacion registro)
        {
            if (BMVentas.GuardarCancelacionDacion(registro))
            {
                uint idCancelacion = registro.Id;
                // The amount is the sum of quantity times dacion price over the detail lines. For
                // example, 2 × 150 plus 1 × 100 gives 400.
                decimal Precio_detalle = registro.Detalles.Sum(x => x.Cantidad * x.Precio_dacion);
                CesionCliente creditocliente = BMCajas.ObtenerCreditosrealPorVenta(registro.IdVenta, StatusPagoCredito.Vigente);
                // The payment is applied to the sale's Vigente credit before
                // ProcesarCancelacionDacion runs, so it is already applied even when that call
                // returns false and the action returns null.
                BMCajas.AplicarPagoUltracreditoPorImporteDacion(5248u, creditocliente.Id, Precio_detalle);
                if (BMVentas.ProcesarCancelacionDacion(idCancelacion, registro))
                {
                    return BMVentas.ObtenerCancelacion(idCancelacion);
                }
                return null;
            }
            else
                return null;
        }

        [HttpGet]
        [System.Web.Http.ActionName("ObtenerDetalleCancelacion")]
        public DetalleCancelacion ObtenerDetalleCancelacion(uint id)
        {
            return BMVentas.ObtenerDetalleCancelacion(id);
        }

        [HttpGet]
        [System.Web.Http.ActionName("ObtenerDetallesCancelacion")]
        public DetallesCancelacion ObtenerDetallesCancelacion(uint id)
        {
            return BMVentas.ObtenerDetallesCancelacion(id);
        }

        [HttpPost]
        [System.Web.Http.ActionName("GuardarDetalleCancelacion")]
        public DetalleCancelacionModel GuardarDetalleCancelacion(DetalleCancelacionModel opciones)
        {
            Cancelacion cancelacion = opciones.Cancelacion;
            DetalleCancelacion detalle = opciones.Detalle;
            // The ref argument lets the business layer hand back a different Cancelacion instance,
            // so it and the detail are copied into the model before it is returned.
            if (BMVentas.GuardarDetalleCancelacion(ref cancelacion, detalle))
            {
                opciones.Cancelacion = cancelacion;
                opciones.Detalle = detalle;
                return opciones;
            }
            else
                return null;
        }

        [HttpPost]
        [System.Web.Http.ActionName("GuardarDetalleCancelacionDacion")]
        public DetalleCancelacionModel GuardarDetalleCancelacionDacion(DetalleCancelacionModel opciones)
        {
            Cancelacion cancelacion = opciones.Cancelacion;
            DetalleCancelacion detalle = opciones.Detalle;
            // Follows the same steps as GuardarDetalleCancelacion, using the dacion save.
            if (BMVentas.GuardarDetalleCancelacionDacion(ref cancelacion, detalle))
            {
                opciones.Cancelacion = cancelacion;
                opciones.Detalle = detalle;
                return opciones;
            }
            else
                return null;
        }

        [HttpGet]
        [System.Web.Http.ActionName("CancelarDetalleCancelacion")]
        public bool CancelarDetalleCancelacion(uint id)
        {
            return BMVentas.CancelarDetalleCancelacion(id);
        }
    }
}
