/*
 * Exposes the purchasing module over ASP.NET Web API: purchase orders and their lines, purchases
 * and their lines, supplier payments and their authorization, supplier vouchers (CFDI),
 * credit-note requests, and PDF generation from invoice XML. Almost every action unpacks an id or
 * a request model and hands the values to BMCompras, BMComprobanteProveedor, BMPoliticas, BMCajas
 * or clscfd, then returns their result unchanged. Save and process actions return the posted
 * object when the data-layer call reports success and null otherwise. CargarComprobante stores an
 * uploaded multipart file in the temporary folder and returns its server path. GenerarPDF accepts
 * XML paths under that same temporary folder or the configured XML folder. The controller keeps no
 * state of its own between requests.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Xml;
using Nyx.Entities;
using Telnotra.Log;
using Nyx.Models;
using Telnotra.Configuration;
using Telnotra.Security;
using Nyx.DataLibrary;
using Telnotra.Helpers;
using System.Globalization;
using Microsoft.VisualBasic.FileIO;
using ApalachesFacturas.generacionfactura;

namespace Nyx.Controllers.API
{
	/// <summary>
	/// Clients address every action by its ActionName value, not by the method name, and several
	/// differ (ObtenerOrdenCompra maps to ObtenerOrden, for instance). Renaming a method therefore
	/// leaves the route intact, while changing an ActionName breaks clients. The authorization
	/// attribute on the class covers every action below, including the upload.
	/// </summary>
	[TelnotraAuthorizeAPI]
	public class ComprasController : ApiController
	{
		#region SecCompras

		#region Ordenes

		/// <summary>
		/// Returns whatever BMCompras gives back, so a missing order reaches the client as null
		/// rather than as a 404.
		/// </summary>
		[HttpGet]
		[ActionName("ObtenerOrdenCompra")]
		public OrdenCompra ObtenerOrden(uint id)
		{
			return BMCompras.ObtenerOrden(id);
		}

		[HttpPost]
		[ActionName("ObtenerOrdenesCompra")]
		public OrdenesCompra ObtenerOrdenesCompra(OrdenCompraModel opciones)
		{
			// Spreads the search model into a flat positional argument list. The filters come both
			// from the model itself (folio and date ranges, paging) and from its nested Orden,
			// which must be present. Argument order must match BMCompras.ObtenerOrdenes exactly,
			// because several neighbouring parameters share a type and a swap would still compile.
			return BMCompras.ObtenerOrdenes(opciones.FolioInicial, opciones.FolioFinal, opciones.Orden.IdSucursal, opciones.Orden.IdProveedor,opciones.Orden.IdPolitica,opciones.FechaInicial,
				opciones.FechaFinal,opciones.Orden.Descripcion,opciones.Orden.PorcentajeImpuesto,opciones.Orden.Tipo,opciones.FechaEntregaInicial,opciones.FechaEntregaFinal,
				opciones.Orden.Status,opciones.Pagina,opciones.Registros);
		}

		[HttpPost]
		[ActionName("GuardarOrdenCompra")]
		public OrdenCompra GuardarOrdenCompra(OrdenCompra registro)
		{
			// Save-style actions share one contract: the instance the client posted is echoed back
			// when the data-layer call returns true, and null is returned when it returns false.
			// Clients detect failure by the null result, not by an HTTP error status.
			if (BMCompras.GuardarOrden(registro))
				return registro;

			return null;
		}

		[HttpGet]
		[ActionName("CancelarOrdenCompra")]
		public bool CancelarOrdenCompra(uint id)
		{
			return BMCompras.CancelarOrden(id);
		}

		[HttpGet]
		[ActionName("ObtenerDetalleOrden")]
		public DetalleOrdenCompra ObtenerDetalleOrden(uint id)
		{
			return BMCompras.ObtenerDetalleOrden(id);
		}

		[HttpGet]
		[ActionName("ObtenerDetalleOrdenPorArticulo")]
		public DetalleOrdenCompra ObtenerDetalleOrdenPorArticulo(uint idOrden, uint idArticulo)
		{
			return BMCompras.ObtenerDetalleOrdenPorArticulo(idOrden, idArticulo);
		}

		[HttpGet]
		[ActionName("ObtenerDetallesPorOrden")]
		public DetallesOrdenCompra ObtenerDetallesPorOrden(uint idOrden)
		{
			return BMCompras.ObtenerDetallesPorOrden(idOrden);
		}

		[HttpPost]
		[ActionName("GuardarDetalleOrden")]
		public DetalleOrdenCompra GuardarDetalleOrden(OrdenCompraModel opciones)
		{
            // The parent order and the line both come from the same posted model, but only the
            // line is echoed back on success.
            if (BMCompras.GuardarDetalleOrden(opciones.Orden, opciones.Detalle))
                return opciones.Detalle;

			return null;
		}

		[HttpGet]
		[ActionName("CancelarDetalleOrden")]
		public bool CancelarDetalleOrden(uint id)
		{
			return BMCompras.CancelarDetalleOrden(id);
		}

		#endregion

		[HttpGet]
		[ActionName("ObtenerCompra")]
		public Compra ObtenerCompra(uint id)
		{
			// The second argument is false here and in most lookups below; AplicarLotePagos is the
			// one place that passes true.
			return BMCompras.ObtenerCompra(id, false);
		}

		[HttpGet]
		[ActionName("ObtenerInfoCompra")]
		public InfoCompraModel ObtenerInfoCompra(uint id)
		{
			// Runs two lookups: the purchase first, then its order through compra.IdOrden. When no
			// purchase is found, the order lookup is skipped and null is returned.
			Compra compra = BMCompras.ObtenerCompra(id, false);
			if (compra != null)
				return new InfoCompraModel {Compra = compra, Orden = BMCompras.ObtenerOrden(compra.IdOrden)};

			return null;
		}

		[HttpPost]
		[ActionName("ObtenerCompras")]
		public Compras ObtenerCompras(CompraModel opciones)
		{
			// Uses the same flattening as ObtenerOrdenesCompra, but the filters live on
			// opciones.Compra, and the invoice and delivery date ranges are passed alongside the
			// creation range.
			return BMCompras.ObtenerCompras(opciones.Compra.IdOrden, opciones.Compra.IdSucursal, opciones.Compra.IdProveedor, opciones.Compra.IdPolitica,
				opciones.FechaInicial, opciones.FechaFinal, opciones.Compra.Descripcion, opciones.Compra.Factura, opciones.Compra.PorcentajeImpuesto,
				opciones.FechaFacturaInicial, opciones.FechaFacturaFinal, opciones.FechaEntregaInicial, opciones.FechaEntregaFinal, opciones.Compra.Status, opciones.Pagina, opciones.Registros);
		}

		
		[HttpPost]
		[ActionName("Obtenerfacturasapagarporproveedor")]
		public PagosProveedor Obtenerfacturasapagarporproveedor(LocalizarComprobanteProveedorModel opciones)
		{
			return BMCompras.Obtenerfacturasapagarporproveedor(opciones.IdProveedor);
		}

		[HttpPost]
		[ActionName("ObtenerAutorizadospriorizar")]
		public PagosPrioridad ObtenerAutorizadospriorizar()
		{
			return BMCompras.ObtenerAutorizadospriorizar();
		}

		[HttpPost]
		[ActionName("RecuperarCompras")]
		public Compras RecuperarCompras(CompraModel opciones)
		{
			var compra = opciones.Compra;

			// Differs from ObtenerCompras only by also passing the folio range from the model; the
			// remaining arguments keep the same order.
			return BMCompras.RecuperarCompras(opciones.FolioInicial, opciones.FolioFinal, 
				compra.IdOrden, compra.IdSucursal, compra.IdProveedor, compra.IdPolitica,
				opciones.FechaInicial, opciones.FechaFinal, compra.Descripcion, compra.Factura, compra.PorcentajeImpuesto,
				opciones.FechaFacturaInicial, opciones.FechaFacturaFinal, opciones.FechaEntregaInicial, opciones.FechaEntregaFinal, compra.Status, opciones.Pagina,  opciones.Registros);
		}

		[HttpPost]
		[ActionName("ObtenerComprasConPagosAutorizados")]
		public Compras ObtenerComprasConPagosAutorizados(CompraModel opciones)
		{
			var compra = opciones.Compra;

			// Unlike the general searches, it leaves out IdSucursal, PorcentajeImpuesto and the
			// purchase Status, and filters by opciones.StatusPagos instead.
			return BMCompras.ObtenerComprasConPagosAutorizados(opciones.FolioInicial, opciones.FolioFinal,
				compra.IdOrden, compra.IdProveedor, compra.IdPolitica,
				opciones.FechaInicial, opciones.FechaFinal, compra.Descripcion, compra.Factura,
				opciones.FechaFacturaInicial, opciones.FechaFacturaFinal, opciones.FechaEntregaInicial, opciones.FechaEntregaFinal,
				opciones.StatusPagos, opciones.Pagina, opciones.Registros);
		}

		[HttpPost]
		[ActionName("ObtenerComprasConPagosAutorizadosTODOS")]
		public Compras ObtenerComprasConPagosAutorizadosTODOS(CompraModel opciones)
		{
			var compra = opciones.Compra;

			// Identical to ObtenerComprasConPagosAutorizados except that the creation range comes
			// from FechaInicialTODOS and FechaFinalTODOS. The client must fill those two fields,
			// not FechaInicial and FechaFinal, for the range to reach this query.
			return BMCompras.ObtenerComprasConPagosAutorizadosTODOS(opciones.FolioInicial, opciones.FolioFinal,
				compra.IdOrden, compra.IdProveedor, compra.IdPolitica,
				opciones.FechaInicialTODOS, opciones.FechaFinalTODOS, compra.Descripcion, compra.Factura,
				opciones.FechaFacturaInicial, opciones.FechaFacturaFinal, opciones.FechaEntregaInicial, opciones.FechaEntregaFinal,
				opciones.StatusPagos, opciones.Pagina, opciones.Registros);
		}


		[HttpPost]
		[ActionName("ObtenerChequeProveedorPorIdPago")]
		public ChequeProveedorPresentt ObtenerChequeProveedorPorIdPago(ChequesProveedorPresentarModel opciones)
		{
			// Forwards a single date plus account, folio and status. The ...prov variant below
			// takes a date range instead of the single date.
			return BMCompras.ObtenerChequeProveedorPorIdPago(
					opciones.Fecha,
					opciones.Cuenta,
					opciones.Folio,
					opciones.status);
		}

		[HttpPost]
		[ActionName("ObtenerChequeProveedorPorIdPagoprov")]
		public ChequeProveedorPresentt ObtenerChequeProveedorPorIdPagoprov(ChequesProveedorPresentarModel opciones)
		{
			return BMCompras.ObtenerChequeProveedorPorIdPagoprov(
					opciones.FechaIni,
					opciones.FechaFin,
					opciones.Cuenta,
					opciones.Folio,
					opciones.status);
		}


		[HttpPost]
		[ActionName("ComprobantesProveedorObtenerportipoyfecha")]
		public ComprobantesProveedorC ComprobantesProveedorObtenerportipoyfecha(LocalizarComprobanteProveedorModel2 opciones)
		{
			// Only the date range and the type from the model are used.
			return Nyx.DataLibrary.BMComprobanteProveedor.ComprobantesProveedorObtenerportipoyfecha(
									opciones.FechaInicial, opciones.FechaFinal, opciones.Tipo);
		}


		[HttpPost]
		[ActionName("GuardarCompra")]
		public Compra GuardarCompra(Compra registro)
		{
			if (BMCompras.GuardarCompra(registro))
				return registro;

			return null;
		}

		[HttpGet]
		[ActionName("CancelarCompra")]
		public bool CancelarCompra(uint id)
		{
			return BMCompras.CancelarCompra(id);
		}

		[HttpPost]
		[ActionName("ProcesarCompra")]
		public Compra ProcesarCompra(Compra registro)
		{
			// Follows the same echo-or-null contract as GuardarCompra, returning the posted
			// instance on success.
			if (BMCompras.ProcesarCompra(registro))
				return registro;

			return null;
		}

		[HttpPost]
		[ActionName("aplicarprioridad")]
		public PagosPrioridad aplicarprioridad(PagosPrioridad registro)
		{
			if (BMCompras.aplicarprioridad(registro))
				return registro;

			return null;
		}


		[HttpGet]
		[ActionName("ObtenerInfoPagosProveedor")]
		public InfoCompraModel ObtenerInfoPagosProveedor(uint id)
		{
			// Loads the purchase, then its credit policy, then the policy's credit form. The
			// policy must be read first because its IdFormaCredito selects the form.
			Compra compra = BMCompras.ObtenerCompra(id, false);
			if (compra != null)
			{
				PoliticaCredito politica = BMPoliticas.ObtenerPoliticaCredito(compra.IdPolitica);
				FormaCredito forma = BMPoliticas.ObtenerFormaCredito(politica.IdFormaCredito);
				// Bundles pending payments, the purchase's vouchers and the active payment methods
				// with the policy and form. RazonesSociales is set to null rather than loaded.
				// Payments are keyed by compra.Id and vouchers by the request id; both name the
				// same purchase, because compra was loaded from that id.
				return new InfoCompraModel { Compra = compra, Pagos = BMCompras.ObtenerPagosProveedorPorCompra(compra.Id, StatusPagoProveedor.Pendiente), Comprobantes = BMComprobanteProveedor.ObtenerComprobantesProveedorPorCompra(id), RazonesSociales = null, MetodosPago = BMCajas.ObtenerMetodosPago(Status.Activo, 0, 0), Forma = forma, Politica = politica };
			}

			return null;
		}

		#region DetalleCompra
		[HttpGet]
		[ActionName("ObtenerDetalleCompra")]
		public DetalleCompra ObtenerDetalleCompra(uint id)
		{
			return BMCompras.ObtenerDetalleCompra(id);
		}

		[HttpGet]
		[ActionName("ObtenerDetalleCompraPorArticulo")]
		public DetalleCompra ObtenerDetalleCompraPorArticulo(uint idCompra, uint idArticulo)
		{
			return BMCompras.ObtenerDetalleCompraPorArticulo(idCompra, idArticulo);
		}

		[HttpGet]
		[ActionName("ObtenerDetallesPorCompra")]
		public DetallesCompra ObtenerDetallesPorCompra(uint idCompra)
		{
			return BMCompras.ObtenerDetallesPorCompra(idCompra);
		}

		[HttpPost]
		[ActionName("GuardarDetalleCompra")]
		public DetalleCompra GuardarDetalleCompra(CompraModel opciones)
		{
			// The purchase and the line both come from the posted model, but only the line is
			// echoed back on success.
			if (BMCompras.GuardarDetalleCompra(opciones.Compra, opciones.Detalle))
				return opciones.Detalle;

			return null;
		}

		[HttpGet]
		[ActionName("CancelarDetalleCompra")]
		public bool CancelarDetalleCompra(uint id)
		{
			return BMCompras.CancelarDetalleCompra(id);
		}
		
		
		[HttpGet]
		[ActionName("ObtenerUltimoCostoCompra")]
		public ArticuloCompra ObtenerUltimoCostoCompra(uint idArticulo)
		{
			return BMCompras.ObtenerUltimoCostoCompra(idArticulo);
		}

		[HttpGet]
		[ActionName("ObtenerUltimosCostoCompra")]
		public ArticulosCompra ObtenerUltimosCostoCompra(uint[] ids)
		{
			// Falls back to the raw query string when model binding leaves the array null. The
			// first query-string value, whatever its key, is parsed by
			// Utilities.FromStringToUIntArray. When the query string is empty, ids stays null and
			// is passed on as null.
			if (ids == null && HttpContext.Current.Request.QueryString.Count > 0)
				ids = Utilities.FromStringToUIntArray(HttpContext.Current.Request.QueryString[0]);

			return BMCompras.ObtenerUltimosCostoCompra(ids);
		}

		[HttpGet]
		[ActionName("EliminarArticuloDelProveedor")]
		public bool EliminarArticuloDelProveedor(uint idProveedor, uint idArticulo)
		{
			return BMCompras.EliminarArticuloDelProveedor(idProveedor, idArticulo);
		}

		[HttpPost]
		[ActionName("EliminarArticulosDelProveedor")]
		public bool EliminarArticulosDelProveedor(EliminarArticulosProveedorModel opciones)
		{
			// Removes the listed articles from one supplier in a single call; the model carries
			// both the supplier id and the id list.
			return BMCompras.EliminarArticulosDelProveedor(opciones.IdProveedor, opciones.Ids);
		}
		
		#endregion

		[HttpPost]
		[ActionName("CargarComprobante")]
		public async Task<string> CargarComprobante()
		{
			// Rejects non-multipart bodies with 415 before anything is written to disk. This check
			// and the passport check sit outside the try block, so their HttpResponseExceptions
			// reach the client instead of being logged and turned into null.
			if (!Request.Content.IsMimeMultipartContent())
			{
				throw new HttpResponseException(HttpStatusCode.UnsupportedMediaType);
			}

			//Se obtiene el id del usuario
			var passport = TelnotraMembershipManager.GetCurrentPassport();
			// The caller must hold a valid passport for the current request; a missing or invalid
			// one yields 401.
			if (passport == null || !passport.IsValid)
				throw new HttpResponseException(HttpStatusCode.Unauthorized);

			var root = MVCGlobals.PathTemporal;
			// MultipartFormDataStreamProvider writes each file part into the temporary folder
			// under a generated name as the body is read. The files are therefore on disk before
			// the loop below picks one.
			var provider = new MultipartFormDataStreamProvider(root);
			try
			{
				// Read the form data.
				await Request.Content.ReadAsMultipartAsync(provider);

				var filename = string.Empty;
				var localname = string.Empty;
				// This illustrates how to get the file names.
				foreach (var file in provider.FileData)
				{

					// Only the first file part is considered, because every path through the loop
					// ends in break. Any further files are still written to disk by the provider,
					// but their paths are not returned.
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

				// Returns the full server-side path of the stored file, or an empty string when
				// the request held no file parts.
				return localname;
			}
			catch (Exception e)
			{
				// Any failure while reading or saving the parts is logged and reported as null.
				// Callers must treat null (failure) and an empty string (no file) as distinct
				// outcomes.
				LogManager.Log(e);
				return null;
			}
		}

		private static DetallesCesion ProcesarArchivoCesion(string filename, uint idUsuario) 
		{
			var cesiones = new DetallesCesion();

			using (TextFieldParser csvParser = new TextFieldParser(filename))
			{
				var now = DateTime.Now;
				var linea = 0;
				var culture = new CultureInfo("es-MX");

				csvParser.TrimWhiteSpace = true;

				csvParser.TextFieldType = FieldType.Delimited;
				csvParser.SetDelimiters(","); // comma seperated file

				while (!csvParser.EndOfData)
				{
					string[] fields = csvParser.ReadFields();

					//Para omitir la primer linea
					if (linea++ == 0 || fields.Length < 10)
						continue;

					var referencia = fields.Length >= 12 ? fields[11] : string.Empty;

					cesiones.Add( new DetalleCesion
					{
						Cedido = decimal.Parse(fields[3].Replace(",", ""), culture),
						Comprada = Nyx.Entities.Logical.Si,
						CreadoPor = idUsuario,
						Descuento = decimal.Parse(fields[7].Replace(",", ""), culture),
						Factura = fields[2],
						FechaCompra = now,
						FechaPago = now,
						Intereses = decimal.Parse(fields[6].Replace(",", ""), culture), 
						IVADiferido = decimal.Parse(fields[5].Replace(",", ""), culture), 
						NombreCliente = fields[1],
						Pagado = decimal.Parse(fields[10].Replace(",", ""), culture), 
						PagoTienda = decimal.Parse(fields[9].Replace(",", ""), culture), 
						PorcentajeIVACapital = 0.16M,
						PrimerCredito = Nyx.Entities.Logical.No,
						Reserva = decimal.Parse(fields[8].Replace(",", ""), culture), 
						Status = StatusCreditoRealCesion.ReservaVigente,
						Referencia = referencia
					});
				}
			}

			return cesiones;
		}


		#region Comprobante

		[HttpPost]
		[ActionName("ObtenerComprobantes")]
		public ComprobantesProveedor ObtenerComprobantes(ComprobanteProveedorModel opciones)
		{
			var comprobante = opciones.Comprobante;
			// The nested Comprobante carries most of the filters; without it no search runs and
			// null is returned.
			if (comprobante != null)
				return BMComprobanteProveedor.ObtenerComprobantesProveedor(comprobante.IdCompra, 
					comprobante.Emisor, opciones.FechaInicial, opciones.FechaFinal, comprobante.Serie, 
					comprobante.Folio, comprobante.UUID, comprobante.Relacionado, comprobante.Moneda, comprobante.Version, 
					comprobante.Status, comprobante.Tipo, opciones.FolioInicial, opciones.FolioFinal,
					opciones.Pagina, opciones.Registros);

			return null;
		}

		[HttpPost]
		[ActionName("ObtenerComprobantesParaAsignar")]
		public ComprobantesProveedor ObtenerComprobantesParaAsignar(LocalizarComprobanteProveedorModel opciones)
		{
			return BMComprobanteProveedor.ObtenerComprobantesParaAsignar(opciones.IdProveedor, opciones.RFC, opciones.Tipo);
		}
		[HttpPost]
		[ActionName("ObtenerComprobantesParaAsignarDOS")]
		public ComprobantesProveedor ObtenerComprobantesParaAsignarDOS(LocalizarComprobanteProveedorModelDOS opciones)
		{
			// proveedorrecibir is converted with Convert.ToUInt32 before the lookup. A null
			// becomes 0, and a value that is not a non-negative whole number within uint range
			// throws, which surfaces as a server error.
			opciones.IdProveedor = Convert.ToUInt32(opciones.proveedorrecibir);
			return BMComprobanteProveedor.ObtenerComprobantesParaAsignarDOS(opciones.IdProveedor, opciones.RFC, opciones.Tipo);
		}

		[HttpPost]
		[ActionName("ObtenerComprobantesParaAsignarNc")]
		public ComprobantesProveedor ObtenerComprobantesParaAsignarNc(LocalizarComprobanteProveedorModel opciones)
		{
			// Only opciones.Tipo is used; the supplier and RFC in the same model are ignored.
			return BMComprobanteProveedor.ObtenerComprobantesParaAsignarNc(opciones.Tipo);
		}
		#endregion

		#region Pago [Factoraje]

		[HttpPost]
		[ActionName("GuardarSolicitudNC")]
		public SolicitudNotaCredito GuardarSolicitudNC(SolicitudNotaCredito registro)
		{
			// The request and its Detalle collection are passed as two separate arguments, even
			// though Detalle belongs to the request.
			if (BMComprobanteProveedor.GuardarSolicitudNotaCredito(registro, registro.Detalle))
				return registro;

			return null;
		}
		[HttpPost]
		[ActionName("GuardarSolicitudNCDOS")]
		public SolicitudesNotasCreditokeep GuardarSolicitudNCDOS(SolicitudNotaCreditoModelkeepp registro)
		{
			// Forwards six scalar values from the model positionally and returns the data layer's
			// result directly, without the echo-or-null pattern.
			return BMComprobanteProveedor.GuardarSolicitudNotaCreditoDOS(registro.IdCcomprobantess ,registro.IdSolicitud, registro.montodeotrosidscfdi ,registro.montoaenviardecfdi, registro.montoasolventar, registro.cfdiultimoIDIDIDint);
		}

		[HttpPost]
		[ActionName("DesaplicarPagosChequess")]
		public SolicitudesNotasCreditokeep DesaplicarPagosChequess(SolicitudNotaCreditoModelkeepp registro)
		{
			// Passes only registro.Id; the other two parameters receive null.
			return BMComprobanteProveedor.DesaplicarPagosChequess(registro.Id,null,null);
		}

		[HttpPost]
		[ActionName("ObtenerSolicitudesNC")]
		public SolicitudesNotasCreditokeepPDF ObtenerSolicitudesNC(SolicitudNotaCreditoModelkeepp opciones)
		{
			// Filters by a creation range and a delivery range, plus many fields of the nested
			// Solicitud, which must be present.
			return BMComprobanteProveedor.ObtenerSolicitudesNC(
				opciones.FechaInicial, opciones.FechaFinal, opciones.FechaEntregaInicial, opciones.FechaEntregaFinal,
                    opciones.Solicitud.IdOrigen, opciones.Solicitud.IdOrden, opciones.Solicitud.Factura, opciones.Solicitud.Serie,
				opciones.Solicitud.Folio, opciones.Solicitud.IdProveedor, opciones.Solicitud.Referencia, opciones.Solicitud.Observaciones,
				opciones.Solicitud.PorcentajeImpuesto, opciones.Solicitud.Origen, opciones.Solicitud.Status, opciones.FolioInicial, opciones.FolioFinal,
				opciones.Pagina, opciones.Registros

			);
		}


		[HttpPost]
		[ActionName("GenerarPDF")]
		public void GenerarPDF(SolicitudNotaCreditoModelkeeppPDF recibir)
		{
			// The XML is read under APL.XMLPath or under the uploads' folder, and the PDF written under APL.PDFPath, never elsewhere.
			recibir.rutaXML = DentroDeCarpeta(recibir.rutaXML, ResourceHelper.GetAppSetting("APL.XMLPath").ToString(), MVCGlobals.PathTemporal);
			// The PDF target is resolved only under APL.PDFPath. The XML, by contrast, may come
			// from either of two folders, tried in the order given.
			recibir.rutaPDF = DentroDeCarpeta(recibir.rutaPDF, ResourceHelper.GetAppSetting("APL.PDFPath").ToString());
			// The XML is loaded here only to read its version; a file that cannot be loaded or
			// parsed throws from XmlDocument.Load.
			string version = ObtenerVersion(recibir.rutaXML);
			// Only versions 3.3 and 3.2 reach a generator; any other value, including the -1
			// sentinel from ObtenerVersion, returns without output or error. Only the 3.3
			// generator receives the abrir flag.
			if (version == "3.3")
			{
				new WELRIFEN.V33.CreaPDF(recibir.rutaXML, recibir.rutaPDF, recibir.Imagen, recibir.abrir);
			}
			else
				if (version == "3.2")
					new WELRIFEN.V32.CreaPDF(recibir.rutaXML, recibir.rutaPDF, recibir.Imagen);
		}

		/// <summary>The path (a name tried under each folder in turn, or a full path) when it stays in one of the folders; else 400.</summary>
		static string DentroDeCarpeta(string ruta, params string[] carpetas)
		{
			foreach (string c in carpetas)
			{
				// Normalises the folder to an absolute path ending in exactly one separator.
				// Without that separator, a sibling such as C:\xml2 would pass a prefix test meant
				// for C:\xml.
				string carpeta = System.IO.Path.GetFullPath(c).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
				// Path.Combine returns ruta unchanged when it is rooted, and GetFullPath collapses
				// .. segments. For carpeta C:\xml\ and ruta ..\web.config, the result is
				// C:\web.config, which fails the prefix test below.
				string completa = System.IO.Path.GetFullPath(System.IO.Path.Combine(carpeta, ruta ?? string.Empty));
				// The ordinal comparison is case-sensitive, so a rooted path that names the folder
				// with different letter case is rejected even where the file system ignores case.
				if (completa.StartsWith(carpeta, StringComparison.Ordinal))
					return completa;
			}
			// Reached only when no folder contains the path; the 400 is thrown before any file is
			// opened.
			throw new HttpResponseException(HttpStatusCode.BadRequest);
		}

		static string ObtenerVersion(string rutaXML)
		{
			XmlDocument doc = new XmlDocument();

			doc.Load(rutaXML);

			// The element is matched by its qualified name, so a document that binds the CFDI
			// namespace to a different prefix yields -1.
			if (doc.GetElementsByTagName("cfdi:Comprobante").Count == 0)
				return "-1";

			XmlNodeList AttribList = doc.GetElementsByTagName("cfdi:Comprobante");

			// Checks the lowercase version attribute first and the capitalised Version second,
			// covering the CFDI 3.2 and 3.3 spellings. Only the first Comprobante element is read.
			if ((AttribList[0] as XmlElement).HasAttribute("version"))
				return (AttribList[0] as XmlElement).GetAttribute("version");

			if ((AttribList[0] as XmlElement).HasAttribute("Version"))
				return (AttribList[0] as XmlElement).GetAttribute("Version");

			// -1 marks a Comprobante that has neither attribute; GenerarPDF treats it like any
			// other unknown version.
			return "-1";
		}


		[HttpPost]
		[ActionName("CANCELARTIMBRENuevo")]
		public timbrecancelado CANCELARTIMBRENuevo(SolicitudNotaCreditoModelkeeppPDFPeroCfdi registros)
		{
			return null;
		}


		[HttpPost]
		[ActionName("CANCELARTIMBREconsulta")]
		public timbrecancelado CANCELARTIMBREconsulta(SolicitudNotaCreditoModelkeeppPDFPeroCfdi registros)
		{

			// Forwards the UUID, RFC and total from the model to clscfd and returns its result
			// directly.
			return clscfd.CANCELARTIMBREconsulta(registros.uuid, registros.rfc, registros.total);
		}

		[HttpPost]
		[ActionName("CANCELARTIMBREconsultaR")]
		public bool CANCELARTIMBREconsultaR()
		{
			BMCajas.Obtenercanceladosracimo();
			return true;
		}

		#region reporteCivil


		[HttpPost]
		[ActionName("GenReportedos")]
		public GenPdf2s GenReportedos(SolicitudNotanewpdf opciones)
		{
			// The three report actions take only opciones.id. AntesGenReportedosidcom returns a
			// different type from the two GenReportedos calls.
			return BMComprobanteProveedor.GenReportedos(opciones.id);
		}

		[HttpPost]
		[ActionName("AntesGenReportedosidcom")]
		public AntesGenPdf2s AntesGenReportedosidcom(SolicitudNotanewpdf opciones)
		{
			return BMComprobanteProveedor.AntesGenReportedosidcom(opciones.id);
		}

		[HttpPost]
		[ActionName("GenReportedosidcom")]
		public GenPdf2s GenReportedosidcom(SolicitudNotanewpdf opciones)
		{
			return BMComprobanteProveedor.GenReportedosidcom(opciones.id);
		}

		#endregion

		#endregion

		#region Dependencias
		[HttpGet]
		[ActionName("ObtenerSolicitudNC")]
		public SolicitudNotaCredito ObtenerSolicitudNC(uint id)
		{
			return BMComprobanteProveedor.ObtenerSolicitudNCPorId(id);
		}

		[HttpPost]
		[ActionName("ProcesarSolicitudNC")]
		public SolicitudNotaCredito ProcesarSolicitudNC(SolicitudNotaCredito registro)
		{
			// The constant 6 is passed unchanged as the second argument. Success echoes the posted
			// request, and failure returns null.
			if (BMComprobanteProveedor.ProcesarSolicitudNC(registro, 6))
				return registro;

			return null;
		}

		
		[HttpPost]
		[ActionName("ObtenerOrdenesCompraDOS")]
		public OrdenesCompraDOS ObtenerOrdenesCompraDOS(OrdenCompraModelDOS opciones)
		{
			// Folio and supplier arrive as separate fields and are converted into the uint fields
			// with Convert.ToUInt32. A null becomes 0, and a value outside uint range throws.
			opciones.IdFolioRecibir = Convert.ToUInt32(opciones.IdFolioRecibirs);
			opciones.IdProveedorRecibir = Convert.ToUInt32(opciones.IdProveedorRecibirs);

			return BMCompras.ObtenerOrdenesDOS(opciones.IdFolioRecibir, opciones.IdProveedorRecibir, opciones.Pagina, opciones.Registros);
		}
		[HttpPost]
		[ActionName("ObtenerOrdenesCompraTRES")]
		public OrdenesCompraDOS ObtenerOrdenesCompraTRES(OrdenCompraModelDOS opciones)
		{
			opciones.IdFolioRecibir = Convert.ToUInt32(opciones.IdFolioRecibirs);
			opciones.IdProveedorRecibir = Convert.ToUInt32(opciones.IdProveedorRecibirs);

			// Uses the same conversions as ObtenerOrdenesCompraDOS, with recibirfactura passed
			// through as an extra argument.
			return BMCompras.ObtenerOrdenesTRES(opciones.IdFolioRecibir, opciones.IdProveedorRecibir,opciones.recibirfactura ,opciones.Pagina, opciones.Registros);
		}
		#region DetalleSolicitud
		[HttpPost]
		[ActionName("GuardarDetalleSolicitud")]
		public SolicitudNCDetalle GuardarDetalleSolicitud(SolicitudNCDetalleModel opciones)
		{
			if (BMComprobanteProveedor.GuardarDetalleSolicitud(opciones.Solicitud, opciones.Detalle))
				return opciones.Detalle;

			return null;
		}

		[HttpGet]
		[ActionName("CancelarSolicitud")]
		public bool CancelarSolicitud(uint id)
		{
			return BMComprobanteProveedor.CancelarSolicitud(id);
		}

		[HttpPost]
		[ActionName("consultadesolicitud")]
		public SolicitudLammarrowsTotal2 consultadesolicitud(SolicitudNotaCreditoModelkeeppP registro)
		{
			// idsollll is converted with Convert.ToUInt32 into IdSolicitudCFDI before the lookup;
			// a null becomes 0.
			registro.IdSolicitudCFDI = Convert.ToUInt32(registro.idsollll);
			return BMComprobanteProveedor.consultadesolicitud(registro.IdSolicitudCFDI, registro.Pagina, registro.Registros);
		}

		[HttpPost]
		[ActionName("consultadeltotalrowsCFDI")]
		public SolicitudLammarrowsTotal2 consultadeltotalrowsCFDI(SolicitudNotaCreditoModelkeeppP registro)
		{
			// enviaridocmprobantew (with the trailing w) feeds recibircoomprobante. consultaCFDI
			// below reads a different pair, enviaridocmprobante into recibirckomprobante, so the
			// two actions expect different JSON field names.
			registro.recibircoomprobante = Convert.ToUInt32(registro.enviaridocmprobantew);
			return BMComprobanteProveedor.consultadeltotalrowsCFDI(registro.recibircoomprobante, registro.Pagina, registro.Registros);
		}

		[HttpPost]
		[ActionName("consultaCFDI")]
		public SolicitudCFDIS consultaCFDI(SolicitudNotaCreditoModelkeeppP registro)
		{
			registro.IdSolicitudCFDI = Convert.ToUInt32(registro.idsollll);
			registro.IdProveedorrecibir = Convert.ToUInt32(registro.idProveedor);
			registro.recibirckomprobante = Convert.ToUInt32(registro.enviaridocmprobante);
			// All three ids are converted before the call, so any one that is out of range throws
			// before the data layer runs.
			return BMComprobanteProveedor.consultaCFDI(registro.IdSolicitudCFDI, registro.IdProveedorrecibir, registro.recibirckomprobante, registro.Pagina, registro.Registros);
		}

		[HttpPost]
		[ActionName("consultasolocitudquetienevariasCFDI")]
		public SolicitudCFDIS consultasolocitudquetienevariasCFDI(SolicitudNotaCreditoModelkeeppP registro)
		{
			registro.IdSolicitudCFDI = Convert.ToUInt32(registro.idsollll);
			registro.IdProveedorrecibir = Convert.ToUInt32(registro.idProveedor);
			return BMComprobanteProveedor.consultasolocitudquetienevariasCFDI(registro.IdSolicitudCFDI, registro.IdProveedorrecibir, registro.Pagina, registro.Registros);
		}

		[HttpPost]
		[ActionName("ObtenerComprobanteCancelar")]
		public ComprobanteProveedorCopySol2 ObtenerComprobanteCancelar(ComprobanteBuscarModel opciones)
		{
			opciones.Cfdicomprobante = Convert.ToUInt32(opciones.cfdiconvertir);
			// The converted id is the only input to CFDIbus.
			return BMComprobanteProveedor.CFDIbus(opciones.Cfdicomprobante);
		}

		[HttpPost]
		[ActionName("BajaCfdiDeSolicitud")]
		public SolicitudesNotasCreditokeep BajaCfdiDeSolicitud(SolicitudNotaCreditoModelkeepp registro)
		{
			// saldoaenviardeCFDIIGUALACEROo is converted with Convert.ToDecimal before the call; a
			// null becomes 0.
			registro.saldoenviarcfdi = Convert.ToDecimal(registro.saldoaenviardeCFDIIGUALACEROo);
			return BMComprobanteProveedor.BajaCfdiDeSolicitud(registro.Id, registro.Status, registro.saldoenviarcfdi, registro.llenarId);
		}
		[HttpPost]
		[ActionName("BajaCfdiDeSolicitudnormal")]
		public SolicitudesNotasCreditokeep BajaCfdiDeSolicitudnormal(SolicitudNotaCreditoModelkeepp registro)
		{
			// Passes six model fields positionally with no conversion, unlike BajaCfdiDeSolicitud
			// above.
			return BMComprobanteProveedor.BajaCfdiDeSolicitudnormal(registro.IdSolicitudd, registro.IdComprobantee, registro.idcfdifijo, registro.saldonocero, registro.saldosicero, registro.enviarestatus);
		}


		[HttpPost]
		[ActionName("BajaCfdiDeSolicitudDESUNIRFACTURAS")]
		public SolicitudesNotasCreditokeep BajaCfdiDeSolicitudDESUNIRFACTURAS(SolicitudNotaCreditoModelkeepp registro)
		{
			registro.saldoenviarcfdi = Convert.ToDecimal(registro.saldoaenviardeCFDIIGUALACEROo);
			// Uses the same conversion and arguments as BajaCfdiDeSolicitud, sent to the
			// DESUNIRFACTURAS variant.
			return BMComprobanteProveedor.BajaCfdiDeSolicitudDESUNIRFACTURAS(registro.Id, registro.Status, registro.saldoenviarcfdi, registro.llenarId);
		}

		[HttpPost]
		[ActionName("BajaCfdiDeSolicitudnormalDESUNIRFACTURAS")]
		public SolicitudesNotasCreditokeep BajaCfdiDeSolicitudnormalDESUNIRFACTURAS(SolicitudNotaCreditoModelkeepp registro)
		{
			return BMComprobanteProveedor.BajaCfdiDeSolicitudnormalDESUNIRFACTURAS(registro.IdSolicitudd, registro.IdComprobantee, registro.idcfdifijo, registro.saldonocero, registro.saldosicero, registro.enviarestatus);
		}

		[HttpGet]
		[ActionName("CancelarDetalleSolicitud")]
		public bool CancelarDetalleSolicitud(uint id)
		{
			return BMComprobanteProveedor.CancelarDetalleSolicitud(id);
		}
		#endregion

		#endregion
		[HttpGet]
		[ActionName("ObtenerRastreoCompra")]
		public RastreoCompraModel ObtenerRastreoCompra(uint id)
		{
			// Unlike ObtenerInfoPagosProveedor, payments and vouchers are keyed by the request id
			// directly, and no policy or payment-method data is loaded.
			Compra compra = BMCompras.ObtenerCompra(id, false);
			if (compra != null)
				return new RastreoCompraModel
				{
					Compra = compra,
					Pagos = BMCompras.ObtenerPagosProveedorPorCompra(id, StatusPagoProveedor.Pendiente),
					Comprobantes = BMComprobanteProveedor.ObtenerComprobantesProveedorPorCompra(id)
				};

			return null;
		}

		[HttpPost]
		[ActionName("ObtenerPagosProveedor")]
		public PagosProveedor ObtenerPagosProveedor(PagosProveedoresModel opciones)
		{
			var pago = opciones.Pago;
			// Without a nested Pago the search is skipped and null is returned. Paging is not
			// taken from the model: the last two arguments are fixed at 0.
			if (pago != null)
			{
				return BMCompras.ObtenerPagosProveedor(
					opciones.FechaInicial, opciones.FechaFinal,
					pago.IdCompra, pago.IdProveedor, pago.FechaProgramada,
					pago.FechaPago, pago.FechaCancelacion, pago.IdMetodoPago,
					pago.Observaciones, pago.Tipo, pago.Status,
					opciones.FolioInicial, opciones.FolioFinal
					, 0, 0);
			}
			return null;
		}


		[HttpPost]
		[ActionName("ObtenerPagosProveedorTODOSMES")]
		public PagosProveedor ObtenerPagosProveedorTODOSMES(PagosProveedoresModel opciones)
		{
			var pago = opciones.Pago;
			if (pago != null)
			{
				// Same as ObtenerPagosProveedor, except that the range comes from
				// FechaInicialTODOSMES and FechaFinalTODOSMES.
				return BMCompras.ObtenerPagosProveedorTODOSMES(
					opciones.FechaInicialTODOSMES,  opciones.FechaFinalTODOSMES,
					pago.IdCompra, pago.IdProveedor, pago.FechaProgramada,
					pago.FechaPago, pago.FechaCancelacion, pago.IdMetodoPago,
					pago.Observaciones, pago.Tipo, pago.Status,
					opciones.FolioInicial, opciones.FolioFinal
					, 0, 0);
			}
			return null;
		}


		[HttpPost]
		[ActionName("ObtenerPagosProveedorTODOS")]
		public PagosProveedor ObtenerPagosProveedorTODOS(PagosProveedoresModel opciones)
		{
			var pago = opciones.Pago;
			if (pago != null)
			{
				// Same as ObtenerPagosProveedor, except that the range comes from
				// FechaInicialTODOS and FechaFinalTODOS.
				return BMCompras.ObtenerPagosProveedorTODOS(
					opciones.FechaInicialTODOS, opciones.FechaFinalTODOS,
					pago.IdCompra, pago.IdProveedor,pago.FechaProgramada,
					pago.FechaPago, pago.FechaCancelacion, pago.IdMetodoPago,
					pago.Observaciones, pago.Tipo, pago.Status,
					opciones.FolioInicial, opciones.FolioFinal
					, 0, 0);
			}
			return null;
		}

		[HttpPost]
		[ActionName("AutorizarPagos")]
		public PagosProveedor AutorizarPagos(AutorizarPagosProveedorModel request)
		{
			// Authorizes every id in request.Ids in one call and returns the data layer's
			// collection unchanged.
			return BMCompras.AutorizarPagosProveedor(request.Ids);
		}

		[HttpPost]
		[ActionName("AutorizarConCambioFecha")]
		public PagoProveedor AutorizarConCambioFecha(PagoProveedor pago)
		{
			// The posted payment carries the changed date; it is echoed back on success and null
			// is returned otherwise.
			if (BMCompras.AutorizarConCambioFecha(pago))
				return pago;

			return null;
		}

		

		[HttpPost]
		[ActionName("AplicarPagoProveedor")]
		public RastreoCompraModel AplicarPagoProveedor(PagoCompraModel opciones)
		{
			// Applies one payment, using the method, note, amount and cheque from the model.
			var pago = BMCompras.AplicarPagoProveedor(opciones.IdPago, opciones.IdMetodoPago, opciones.IdNota, opciones.Importe, opciones.Cheque);
			// A result is built only when the payment comes back with status Autorizado. A null
			// payment or any other status yields null, even though the data layer has already been
			// called.
			if (pago != null && pago.Status == StatusPagoProveedor.Autorizado)
			{
				var idCompra = pago.IdCompra;

				return new RastreoCompraModel
				{
					Compra = BMCompras.ObtenerCompra(idCompra, false),
					Pagos = BMCompras.ObtenerPagosProveedorPorCompra(idCompra, StatusPagoProveedor.Pendiente)
				};
			}

			return null;
		}

		[HttpPost]
		[ActionName("AplicarLotePagos")]
		public Compras AplicarLotePagos(AplicarLotePagosModel lote)
		{
			// Applies one method, amount and cheque to the whole list of purchases in a single
			// call; on success each purchase is reloaded individually.
			if (BMCompras.AplicarLotePagos(lote.Compras, lote.IdMetodo, lote.Importe, lote.Cheque))
			{
				var compras = new Compras();
				// Reloads with the second argument true, unlike every other ObtenerCompra call
				// here. The result follows the order of lote.Compras and repeats a purchase once
				// for each time its id appears.
				foreach(var idCompra in lote.Compras)
					compras.Add(BMCompras.ObtenerCompra(idCompra, true));

				return compras;
			}

			return null;
		}

		[HttpGet]
		[ActionName("ObtenerNotasCreditoPorCompra")]
		public ComprobantesProveedor ObtenerNotasCreditoPorCompra(uint idCompra)
		{
			// Returns the credit notes for one purchase exactly as the data layer provides them.
			return BMComprobanteProveedor.ObtenerNotasCreditoPorCompra(idCompra);
		}
		#endregion
	}
}
