/*
 * Exposes credit, transfer, installment and storage operations over HTTP by handing bound
 * parameters to static BMCreditoReal, BMCajas and BMVentas methods and returning their results.
 * Save actions such as GuardarAlmacen return the posted object, and cancels such as
 * CancelarAlmacen read the record back, when the data-layer call returns true, and return null
 * otherwise. Two upload actions store multipart files in the temporary folder, parse the first one
 * as comma-delimited text into rows, validate the rows and delete the stored files in a finally
 * block. Bulk actions that take id arrays split a query-string value when binding leaves the array
 * null.
 */
using Nyx.DataLibrary;
using Microsoft.VisualBasic.FileIO;
using Nyx.Entities;
using Nyx.Models;
using System;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using Zeion.Configuration;
using Zeion.Helpers;
using Zeion.Log;
using Zeion.Security;

namespace Nyx.Controllers.API
{
    /// <summary>
    /// The attribute sits on the class, so it covers every action below; the two upload actions
    /// also read the current passport themselves to get the user id stamped on parsed rows.
    /// </summary>
    [ZeionAuthorizeAPI]
    public class CreditoRealController : ApiController
    {
        #region Solicitudes
        [HttpGet]
        [ActionName("ObtenerCredito")]
        public CreditoRealVenta ObtenerCredito(uint id)
        {
            // The id goes to the data layer as given, and its result is returned unchanged.
            return BMCreditoReal.ObtenerCredito(id);
        }

        /// <summary>
        /// Returns true when either lookup by prospect id finds a record with a nonzero key; a
        /// non-null historic record decides the result on its own.
        /// </summary>
        [HttpGet]
        [ActionName("ObtenerCreditoporidprospecto")]
        public bool ObtenerCreditoporidprospecto(uint id)
        {
            bool exito = true;

            // The first lookup is made before the id is tested, and for id 0 its result is
            // discarded.
            CesionCliente cliente = BMCreditoReal.ObtenerCreditoporidprospecto(id);

            // An id of 0 returns false at once, so neither lookup can make it true.
            if (id == 0) {
                exito = false;
                return exito;
            }

            // A null record and a record whose Id is 0 both count as not found.
            if (cliente != null)
            {
                if (cliente.Id != 0)
                {
                    exito = true;
                }
                else {
                    exito = false;
                }
            }
            else
            {
                exito = false;
            }

            // Trace: if the first lookup finds Id 25 but the historic one returns an object with
            // Idprospecto 0, the result is false; if the first finds nothing and the historic one
            // has Idprospecto 25, it is true; a null historic result keeps the first outcome.
            CreditoRealhistoriacredierp clientehistorico = BMCreditoReal.ObtenerCreditoporidprospectohistorico(id);

            if (clientehistorico != null)
            {
                if (clientehistorico.Idprospecto != 0)
                {
                    exito = true;
                }
                else
                {
                    exito = false;
                }
            }

            return exito;
        }

        [HttpGet]
        [ActionName("ObtenerCreditoPorFactura")]
        public CreditoRealVenta ObtenerCreditoPorFactura(string serie, uint folio)
        {
            // Series and folio together identify the invoice and pass through unchanged.
            return BMCreditoReal.ObtenerCreditoPorFactura(serie, folio);
        }

        [HttpGet]
        [ActionName("ObtenerInfoCreditoPorReferencia")]
        public RastreoCreditoModel ObtenerInfoCreditoPorReferencia(string referencia)
        {
            // The tracking model joins the credit found by reference with its sale's payments and
            // installments, which are fetched by the credit's IdVenta, not by the reference.
            CreditoRealVenta credito = BMCreditoReal.ObtenerInfoCreditoPorReferencia(referencia);
            // When the reference matches no credit, null is returned and no payment queries run.
            if (credito != null)
            {
                uint id = credito.IdVenta;
                return new RastreoCreditoModel()
                {
                    Credito = credito,
                    Pagos = BMCajas.ObtenerPagosPorVenta(id),
                    Parcialidades = BMCajas.ObtenerCreditosPorVenta(id)
                };
            }
            else
                return null;
        }

        [HttpGet]
        [ActionName("ObtenerInfoCreditoPorVenta")]
        public RastreoCreditoModel ObtenerInfoCreditoPorVenta(uint idVenta)
        {
            // Same as the lookup by reference, except that the caller's idVenta drives the credit,
            // payment and installment queries.
            CreditoRealVenta credito = BMCreditoReal.ObtenerInfoCreditoPorVenta(idVenta);
            if (credito != null)
            {
                return new RastreoCreditoModel()
                {
                    Credito = credito,
                    Pagos = BMCajas.ObtenerPagosPorVenta(idVenta),
                    Parcialidades = BMCajas.ObtenerCreditosPorVenta(idVenta)
                };
            }
            else
                return null;
        }

        [HttpGet]
        [ActionName("ObtenerCreditos")]
        public CreditoRealVentas ObtenerCreditos(uint idSucursal, uint idPolitica, StatusCreditoReal status, uint pagina, uint registros)
        {
            // pagina and registros go to the data layer so it can page the list.
            return BMCreditoReal.ObtenerCreditos(idSucursal, idPolitica, status, pagina, registros);
        }

        [HttpGet]
        [ActionName("MarcarCreditoRecibido")]
        public CreditoRealVenta MarcarCreditoRecibido(uint id, string observaciones)
        {
            // The credit is read back only after the mark succeeds, so the caller sees the updated
            // record; a false result yields null without a second query.
            if (BMCreditoReal.MarcarCreditoRecibido(id, observaciones))
                return BMCreditoReal.ObtenerCredito(id);
            else
                return null;
        }

        [HttpGet]
        [ActionName("MarcarCreditosRecibido")]
        public CreditoRealVentas MarcarCreditosRecibido(uint[] ids, string observaciones)
        {
            // Model binding may leave the array null when ids arrive as a single delimited value.
            // In that case the "ids" query string value is split into uints.
            if (ids == null && HttpContext.Current.Request.QueryString.Count > 0)
                ids = HttpContext.Current.Request.QueryString["ids"].FromStringToUIntArray();

            // The data layer's collection for the marked ids is returned as is.
            return BMCreditoReal.MarcarCreditosRecibido(ids, observaciones);
        }

        [HttpGet]
        [ActionName("RechazarDocumentos")]
        public CreditoRealVentas RechazarDocumentos(uint[] ids, string observaciones)
        {
            // Same fallback as MarcarCreditosRecibido: a null array is filled by splitting the
            // query value named "ids".
            if (ids == null && HttpContext.Current.Request.QueryString.Count > 0)
                ids = HttpContext.Current.Request.QueryString["ids"].FromStringToUIntArray();

            return BMCreditoReal.RechazarDocumentos(ids, observaciones);
        }

        [HttpGet]
        [ActionName("ObtenerContrarecibo")]
        public CreditoRealContrarecibo ObtenerContrarecibo(uint id)
        {
            return BMCreditoReal.ObtenerContrarecibo(id);
        }

        [HttpGet]
        [ActionName("ObtenerContrarecibos")]
        public CreditoRealContrarecibos ObtenerContrarecibos(uint idPolitica, DateTime fechaInicial, DateTime fechaFinal, StatusContrarecibo status)
        {
            // The date range and the status pass to the data layer unchanged.
            return BMCreditoReal.ObtenerContrarecibos(idPolitica, fechaInicial, fechaFinal, status);
        }

        [HttpGet]
        [ActionName("ObtenerContrarecibosPendientes")]
        public CreditoRealContrarecibos ObtenerContrarecibosPendientes(uint idPolitica, DateTime fechaInicial, DateTime fechaFinal)
        {
            // This action takes no status argument; which receipts count as pending is left to the
            // data-layer method.
            return BMCreditoReal.ObtenerContrarecibosPendientes(idPolitica, fechaInicial, fechaFinal);
        }

        [HttpPost]
        [ActionName("GenerarContrarecibo")]
        public CreditoRealContrarecibo GenerarContrarecibo(CreditoRealContrareciboModel opciones)
        {
            // The posted model carries the receipt and the ids of the credits it covers; on
            // success the same receipt object is returned, so values the data layer sets on it
            // reach the caller.
            CreditoRealContrarecibo registro = opciones.Contrarecibo;
            if (BMCreditoReal.GenerarContrarecibo(registro, opciones.Ids))
                return registro;
            else
                return null;
        }
        #endregion

        #region Cesiones
        [HttpGet]
        [ActionName("ObtenerClientesCredito")]
        public CesionClientes ObtenerClientesCredito(string solicitud, string nombre)
        {
            // The action name differs from the data-layer method it calls,
            // BMCreditoReal.ObtenerClientes, which gets the solicitud and nombre filters.
            return BMCreditoReal.ObtenerClientes(solicitud, nombre);
        }

        [HttpGet]
        [ActionName("ObtenerPagosPorCredito")]
        public InfoPagosCreditoModel ObtenerPagosPorCredito(uint idSolicitud)
        {
            // A sale id of 0 from this lookup means no sale, and the action returns null.
            uint idVenta = BMCreditoReal.ObtenerVenta(idSolicitud);
            // Four separate queries with the same sale id fill the model; the receipts query
            // passes Ninguno for both type and status.
            if (idVenta != 0)
                return new InfoPagosCreditoModel()
                {
                    Venta = BMVentas.ObtenerVenta(idVenta),
                    Ventac = BMVentas.ObtenerVentac(idVenta),
                    Pagos = BMCajas.ObtenerPagosPorVenta(idVenta),
                    Comprobantes = BMCajas.ObtenerComprobantesPorVenta(TipoComprobante.Ninguno, idVenta, StatusComprobante.Ninguno)
                };
            else
                return null;
        }

        [HttpPost]
        [ActionName("CargarCesiones")]
        public async System.Threading.Tasks.Task<DetallesCesion> CargarCesiones()
        {
            // Only multipart bodies are accepted; anything else gets 415 before any file is
            // written.
            if (!Request.Content.IsMimeMultipartContent())
            {
                throw new HttpResponseException(HttpStatusCode.UnsupportedMediaType);
            }
            // The user is checked before the body is read, so an invalid session gets 401 without
            // saving uploads; the id becomes CreadoPor on every parsed row.
            ZeionPassport passport = ZeionMembershipManager.GetCurrentPassport();
            if (passport == null || !passport.IsValid)
                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            uint idUsuario = passport.UserId;

            string root = MVCGlobals.PathTemporal;
            // The provider writes each file part into MVCGlobals.PathTemporal under a generated
            // local name, which FileData later exposes.
            var provider = new MultipartFormDataStreamProvider(root);
            try
            {
                await Request.Content.ReadAsMultipartAsync(provider);
                string filename = string.Empty;
                string localname = string.Empty;
                // Only the first file part is used: every path through the loop ends with break,
                // so localname holds the first part's saved path, or stays empty when no file part
                // was sent.
                foreach (var fileInfo in provider.FileData)
                {
                    localname = fileInfo.LocalFileName;
                    filename = fileInfo.Headers.ContentDisposition.FileName;
                    if (!filename.StartsWith("\""))
                    {
                        break;
                    }
                    if (filename.EndsWith("\""))
                        filename = filename.Substring(1, filename.Length - 2);
                    else
                        filename = filename.Substring(1);
                    break;
                }

                // Validation runs only for a non-empty list; an empty file, or one with only a
                // header line, returns an empty DetallesCesion without validation.
                DetallesCesion cesiones = ProcesarArchivoCesion(localname, idUsuario);
                if (cesiones != null && cesiones.Count > 0)
                    BMCreditoReal.ValidarCesiones(cesiones);
                return cesiones;
            }
            catch (Exception ex)
            {
                // Any failure, such as one malformed amount in one row, is logged and the whole
                // upload returns null, so no partial list reaches the caller.
                LogManager.Log(ex);
                return null;
            }
            finally
            {
                // The uploaded file is only read here.
                foreach (var file in provider.FileData)
                    System.IO.File.Delete(file.LocalFileName);
            }
        }

        /// <summary>
        /// Parses a lender transfer spreadsheet saved as comma-delimited text. Each data row needs
        /// at least 11 fields, indexes 0 to 10 (amounts among them); field 11, the reference, is
        /// optional and defaults to an empty string.
        /// </summary>
        private static DetallesCesion ProcesarArchivoCesion(string filename, uint idUsuario)
        {
            DetallesCesion cesiones = new DetallesCesion();
            
            using (TextFieldParser tfp = new TextFieldParser(filename))
            {
                // One timestamp taken before the loop fills both FechaCompra and FechaPago, so
                // every row of a file shares it.
                DateTime fecha = DateTime.Now;
                int rows = 0;
                // Amounts have commas removed and are then parsed with es-MX rules, whose decimal
                // separator is a point: "1,234.50" becomes "1234.50" and then 1234.50.
                CultureInfo cultura = new CultureInfo("es-MX");

                // TextFieldParser honours quoted fields by default, so a quoted amount such as
                // "1,234.50" stays one field, and the Replace calls below then remove its commas.
                tfp.TrimWhiteSpace = true;
                tfp.TextFieldType = FieldType.Delimited;
                tfp.SetDelimiters(",");
                while (!tfp.EndOfData)
                {
                    string[] fields = tfp.ReadFields();
                    // The first line is always skipped as the header, even if it holds data;
                    // rows++ runs before the length test, so short rows still advance the counter.
                    // Rows with fewer than 11 fields are dropped silently rather than reported.
                    if (rows++ == 0 || fields.Length < 11)
                        continue;
                    // Index 11 exists only when a row has at least 12 fields; an 11-field row gets
                    // an empty Referencia.
                    var referencia = fields.Length > 11 ? fields[11] : string.Empty;
                    // Mapping: NombreCliente from field 1, Factura 2, Cedido 3, IVADiferido 5,
                    // Intereses 6, Descuento 7, Reserva 8, PagoTienda 9, Pagado 10; fields 0 and 4
                    // are not read. Each row starts as Comprada, not PrimerCredito, Activo, with
                    // PorcentajeIVACapital fixed at 0.16.
                    cesiones.Add(new DetalleCesion()
                    {
                        Cedido = decimal.Parse(fields[3].Replace(",", ""), cultura),
                        Comprada = Logical.Verdadero,
                        CreadoPor = idUsuario,
                        Descuento = decimal.Parse(fields[7].Replace(",", ""), cultura),
                        Factura = fields[2],
                        FechaCompra = fecha,
                        FechaPago = fecha,
                        Intereses = decimal.Parse(fields[6].Replace(",", ""), cultura),
                        IVADiferido = decimal.Parse(fields[5].Replace(",", ""), cultura),
                        NombreCliente = fields[1],
                        Pagado = decimal.Parse(fields[10].Replace(",", ""), cultura),
                        PagoTienda = decimal.Parse(fields[9].Replace(",", ""), cultura),
                        PorcentajeIVACapital = 0.16M,
                        PrimerCredito = Logical.Falso,
                        Reserva = decimal.Parse(fields[8].Replace(",", ""), cultura),
                        Status = StatusCreditoRealCesion.Activo,
                        Referencia = referencia
                    });
                }
            }

            return cesiones;
        }

        [HttpPost]
        [ActionName("AplicarPagosPorOperacion")]
        public Cesion AplicarPagosPorOperacion(Cesion cesion)
        {
            if (BMCreditoReal.AplicarPagosPorOperacion(cesion))
                return cesion;
            else
                return null;
        }

        [HttpGet]
        [ActionName("ObtenerCesion")]
        public Cesion ObtenerCesion(uint id)
        {
            return BMCreditoReal.ObtenerCesion(id, true);
        }

        [HttpGet]
        [ActionName("ObtenerCesiones")]
        public Cesiones ObtenerCesiones(DateTime fechaInicial, DateTime fechaFinal)
        {
            return BMCreditoReal.ObtenerCesiones(fechaInicial, fechaFinal, 0, 0);
        }

        [HttpGet]
        [ActionName("ObtenerCreditoRealSaldoAFavor")]
        public CreditoRealSaldoAFavor ObtenerCreditoRealSaldoAFavor(uint id)
        {
            return BMCreditoReal.ObtenerCreditoRealSaldoAFavor(id);
        }

        [HttpPost]
        [ActionName("ObtenerCreditoRealSaldosAFavor")]
        public CreditoRealSaldosAFavor ObtenerCreditoRealSaldosAFavor (SaldoAFavorUltracreditoModel opciones)
        {
            return BMCreditoReal.ObtenerCreditoRealSaldosAFavor(opciones.Origen, opciones.RazonSocial, opciones.FechaInicial,opciones.FechaFinal, opciones.Status, opciones.Pagina, opciones.Registros);
        }

        [HttpPost]
        [ActionName("GuardarCreditoRealSaldoAFavor")]
        public CreditoRealSaldoAFavor GuardarCreditoRealSaldoAFavor(CreditoRealSaldoAFavor registro)
        {
            if (BMCreditoReal.GuardarCreditoRealSaldoAFavor(registro))
                return registro;
            else
                return null;
        }

        [HttpGet]
        [ActionName("CancelarCreditoRealSaldoAFavor")]
        public bool CancelarCreditoRealSaldoAFavor(uint id, string observaciones)
        {
            return BMCreditoReal.CancelarCreditoRealSaldoAFavor(id, observaciones);
        }

        [HttpGet]
        [ActionName("AplicarCreditoRealSaldoAFavor")]
        public CreditoRealSaldoAFavor AplicarCreditoRealSaldoAFavor(uint idSaldo, uint idCredito)
        {
            return BMCreditoReal.AplicarCreditoRealSaldoAFavor(idSaldo, idCredito);
        }

        [HttpGet]
        [ActionName("DesaplicarCreditoRealSaldoAFavor")]
        public bool DesaplicarCreditoRealSaldoAFavor(uint idPago)
        {
            return BMCreditoReal.DesaplicarCreditoRealSaldoAFavor(idPago);
        }
        #endregion

        #region Parcialidades
        [HttpPost]
        [ActionName("CargarParcialidades")]
        public async System.Threading.Tasks.Task<InfoPagoCredito> CargarParcialidades()
        {
            // Same upload flow as CargarCesiones: 415 for non-multipart bodies, 401 without a
            // valid passport, only the first file part parsed, and the stored files deleted in
            // finally.
            if (!Request.Content.IsMimeMultipartContent())
            {
                throw new HttpResponseException(HttpStatusCode.UnsupportedMediaType);
            }
            ZeionPassport passport = ZeionMembershipManager.GetCurrentPassport();
            if (passport == null || !passport.IsValid)
                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            uint idUsuario = passport.UserId;

            string root = MVCGlobals.PathTemporal;
            var provider = new MultipartFormDataStreamProvider(root);
            try
            {
                await Request.Content.ReadAsMultipartAsync(provider);
                string filename = string.Empty;
                string localname = string.Empty;
                foreach (var file in provider.FileData)
                {
                    localname = file.LocalFileName;
                    filename = file.Headers.ContentDisposition.FileName;
                    if (!filename.StartsWith("\""))
                    {
                        break;
                    }
                    if (filename.EndsWith("\""))
                        filename = filename.Substring(1, filename.Length - 2);
                    else
                        filename = filename.Substring(1);
                    break;
                }

                // The user id is passed in, but the parser below does not put it on the rows it
                // builds.
                PagosCreditos parcialidades = ProcesarArchivoParcialidades(localname, idUsuario);
                // Unlike the transfer upload, an empty parse result is not returned; control falls
                // through to the null at the end.
                if (parcialidades != null && parcialidades.Count > 0)
                    return BMCajas.ValidarPagosCreditos(parcialidades);
            }
            catch (Exception ex)
            {
                // A parse or validation exception is logged, and control also reaches the final
                // null.
                LogManager.Log(ex);
            }
            finally
            {
                // The uploaded file is only read here.
                foreach (var file in provider.FileData)
                    System.IO.File.Delete(file.LocalFileName);
            }
            // Reached after an empty parse result and after any caught exception; a successful
            // validation returns earlier.
            return null;
        }

        private static PagosCreditos ProcesarArchivoParcialidades(string filename, uint idUsuario)
        {
            PagosCreditos parcialidades = new PagosCreditos();
            // The es-MX culture serves both the day-first due date and the decimal conversion of
            // the installment amount.
            CultureInfo cultura = new CultureInfo("es-MX");
            using (TextFieldParser tfp = new TextFieldParser(filename))
            {
                DateTime fecha = DateTime.Now;
                int rows = 0;

                tfp.TrimWhiteSpace = true;
                tfp.TextFieldType = FieldType.Delimited;
                tfp.SetDelimiters(",");
                while (!tfp.EndOfData)
                {
                    string[] fields = tfp.ReadFields();
                    // Same header skip as the transfer file, but rows need at least 10 fields,
                    // indexes 0 to 9.
                    if (rows++ == 0 || fields.Length < 10)
                        continue;

                    // Mapping: ReferenciaCredito from field 0, Serie 2, Folio 3, FechaVencimiento
                    // 5, Referencia 6, Parcialidad 8, TipoCredito 9 through the helper; fields 1,
                    // 4 and 7 are not read. Commas are not removed from Parcialidad, and
                    // Convert.ToUInt32 throws for a negative or non-numeric folio, which ends the
                    // whole upload in the catch above.
                    parcialidades.Add(new PagoCredito()
                    {
                        Serie = fields[2],
                        Folio = Convert.ToUInt32(fields[3]),
                        FechaVencimiento = DateTime.ParseExact(fields[5], "dd/MM/yyyy", cultura),
                        Referencia = fields[6],
                        Parcialidad = Convert.ToDecimal(fields[8], cultura),
                        TipoCredito = TipoPagoCreditoHelper.FromString(fields[9]),
                        ReferenciaCredito = fields[0]
                    });
                }
            }

            return parcialidades;
        }
        #endregion

        #region Almacenes
        [HttpGet]
        [ActionName("ObtenerAlmacen")]
        public CreditoRealAlmacen ObtenerAlmacen(uint id)
        {
            return BMCreditoReal.ObtenerAlmacen(id);
        }

        [HttpGet]
        [ActionName("ObtenerAlmacenes")]
        public CreditoRealAlmacenes ObtenerAlmacenes(string nombre, Status status, uint pagina, uint registros)
        {
            // Name and status filters plus paging pass through unchanged.
            return BMCreditoReal.ObtenerAlmacenes(nombre, status, pagina, registros);
        }

        [HttpPost]
        [ActionName("GuardarAlmacen")]
        public CreditoRealAlmacen GuardarAlmacen(CreditoRealAlmacen registro)
        {
            // On success the posted object itself is returned, carrying any values the save set on
            // it.
            if (BMCreditoReal.GuardarAlmacen(registro))
                return registro;
            else
                return null;
        }

        [HttpGet]
        [ActionName("CancelarAlmacen")]
        public CreditoRealAlmacen CancelarAlmacen(uint id)
        {
            // The storage record is read again after the cancel, so the caller gets its new state.
            if (BMCreditoReal.CancelarAlmacen(id))
                return BMCreditoReal.ObtenerAlmacen(id);
            else
                return null;
        }

        [HttpGet]
        [ActionName("CancelarAlmacenes")]
        public CreditoRealAlmacenes CancelarAlmacenes(uint[] ids)
        {
            // Unlike the credit bulk actions, this fallback splits the first query-string value,
            // whatever its name.
            if (ids == null && HttpContext.Current.Request.QueryString.Count > 0)
                ids = HttpContext.Current.Request.QueryString[0].FromStringToUIntArray();

            return BMCreditoReal.CancelarAlmacenes(ids);
        }

        [HttpGet]
        [ActionName("ObtenerAnaquel")]
        public CreditoRealAnaquel ObtenerAnaquel(uint id)
        {
            return BMCreditoReal.ObtenerAnaquel(id);
        }

        [HttpGet]
        [ActionName("ObtenerAnaqueles")]
        public CreditoRealAnaqueles ObtenerAnaqueles(uint idAlmacen, string nombre, Status status, uint pagina, uint registros)
        {
            // idAlmacen limits the list to one parent storage place; the other filters and paging
            // pass through.
            return BMCreditoReal.ObtenerAnaqueles(idAlmacen, nombre, status, pagina, registros);
        }

        [HttpPost]
        [ActionName("GuardarAnaquel")]
        public CreditoRealAnaquel GuardarAnaquel(CreditoRealAnaquel registro)
        {
            // Same save pattern as GuardarAlmacen: the posted object on success, null otherwise.
            if (BMCreditoReal.GuardarAnaquel(registro))
                return registro;
            else
                return null;
        }

        [HttpGet]
        [ActionName("CancelarAnaquel")]
        public CreditoRealAnaquel CancelarAnaquel(uint id)
        {
            // Read back after a successful cancel, as in CancelarAlmacen.
            if (BMCreditoReal.CancelarAnaquel(id))
                return BMCreditoReal.ObtenerAnaquel(id);
            else
                return null;
        }

        [HttpGet]
        [ActionName("CancelarAnaqueles")]
        public CreditoRealAnaqueles CancelarAnaqueles(uint[] ids)
        {
            // The first query-string value is used whatever its name, as in CancelarAlmacenes.
            if (ids == null && HttpContext.Current.Request.QueryString.Count > 0)
                ids = HttpContext.Current.Request.QueryString[0].FromStringToUIntArray();

            return BMCreditoReal.CancelarAnaqueles(ids);
        }

        [HttpGet]
        [ActionName("ObtenerCaja")]
        public CreditoRealCaja ObtenerCaja(uint id)
        {
            return BMCreditoReal.ObtenerCaja(id);
        }

        [HttpGet]
        [ActionName("ObtenerCajas")]
        public CreditoRealCajas ObtenerCajas(uint idAnaquel, string nombre, Status status, uint pagina, uint registros)
        {
            // idAnaquel limits the list to one parent shelf.
            return BMCreditoReal.ObtenerCajas(idAnaquel, nombre, status, pagina, registros);
        }

        [HttpPost]
        [ActionName("GuardarCaja")]
        public CreditoRealCaja GuardarCaja(CreditoRealCaja registro)
        {
            if (BMCreditoReal.GuardarCaja(registro))
                return registro;
            else
                return null;
        }

        [HttpGet]
        [ActionName("CancelarCaja")]
        public CreditoRealCaja CancelarCaja(uint id)
        {
            // Read back after a successful cancel so the caller sees the changed record.
            if (BMCreditoReal.CancelarCaja(id))
                return BMCreditoReal.ObtenerCaja(id);
            else
                return null;
        }

        [HttpGet]
        [ActionName("CancelarCajas")]
        public CreditoRealCajas CancelarCajas(uint[] ids)
        {
            // The first query-string value is split when binding leaves the array null.
            if (ids == null && HttpContext.Current.Request.QueryString.Count > 0)
                ids = HttpContext.Current.Request.QueryString[0].FromStringToUIntArray();

            return BMCreditoReal.CancelarCajas(ids);
        }

        [HttpGet]
        [ActionName("ObtenerSobre")]
        public CreditoRealSobre ObtenerSobre(uint id)
        {
            return BMCreditoReal.ObtenerSobre(id);
        }

        [HttpGet]
        [ActionName("ObtenerSobres")]
        public CreditoRealSobres ObtenerSobres(uint idCaja, string nombre, Status status, uint pagina, uint registros)
        {
            // idCaja limits the list to one parent box.
            return BMCreditoReal.ObtenerSobres(idCaja, nombre, status, pagina, registros);
        }

        [HttpPost]
        [ActionName("GuardarSobre")]
        public CreditoRealSobre GuardarSobre(SobreArchivoModel opciones)
        {
            // The posted model pairs the envelope with a Caja value, and both go to the save; only
            // the envelope object is returned.
            CreditoRealSobre registro = opciones.Sobre;
            if (BMCreditoReal.GuardarSobre(opciones.Caja, registro))
                return registro;
            else
                return null;
        }

        [HttpGet]
        [ActionName("CancelarSobre")]
        public CreditoRealSobre CancelarSobre(uint id)
        {
            // A failed cancel returns null without reading the envelope again.
            if (BMCreditoReal.CancelarSobre(id))
                return BMCreditoReal.ObtenerSobre(id);
            else
                return null;
        }

        [HttpGet]
        [ActionName("CancelarSobres")]
        public CreditoRealSobres CancelarSobres(uint[] ids)
        {
            // Same first-value query-string fallback as the other storage bulk cancels.
            if (ids == null && HttpContext.Current.Request.QueryString.Count > 0)
                ids = HttpContext.Current.Request.QueryString[0].FromStringToUIntArray();

            return BMCreditoReal.CancelarSobres(ids);
        }
        #endregion
    }
}
