using Nyx.DataLibrary;
using Nyx.Entities;
using Nyx.Models;
using System;
using System.Net.Http;
using System.Web.Http;
using Telnotra.Security;

namespace Nyx.Controllers.API
{
	/// <summary>
	/// The authorization attribute on the class applies to every action below, so no single
	/// endpoint can opt out of it here.
	/// </summary>
	[TelnotraAuthorizeAPI]
	public class ComprobantesController : ApiController
	{
		#region Comprobantes
		/// <summary>
		/// Ejemplo para probar el método http://localhost/Nyx/api/Comprobantes/ObtenerComprobante/?id=8
		/// </summary>
		/// <param name="id">Identificador del comprobante</param>
		/// <returns>Regresa la información de un comprobante</returns>
		[HttpGet]
		[ActionName("ObtenerComprobante")]
		public Comprobante ObtenerComprobante(uint id)
		{
			// This returns whatever the data layer gives back for the id and adds no not-found
			// handling at this level.
			return BMCajas.ObtenerComprobante(id);
		}

		/// <summary>
		/// Ejemplo para probar el método http://localhost/Nyx/api/Comprobantes/ObtenerComprobantePorFolio/?tipo=1&serie=CARR&folio=753
		/// </summary>
		/// <param name="tipo">Tipo de comprobante</param>
		/// <param name="serie">Serie del comprobante</param>
		/// <param name="folio">Folio del comprobante</param>
		/// <returns>Regresa la información de un comprobante</returns>
		[HttpGet]
		[ActionName("ObtenerComprobantePorFolio")]
		public Comprobante ObtenerComprobantePorFolio(TipoComprobante tipo, String serie, uint folio)
		{
			return BMCajas.ObtenerComprobantePorFolio(tipo, serie, folio);
		}

		/// <summary>
		/// Ejemplo para probar el método http://localhost/Nyx/api/Comprobantes/ObtenerComprobantes/?tipo=1&status=1
		/// </summary>
		/// <param name="opciones"></param>
		/// <returns>Obtiene los comprobantes filtrados por las opciones definidas</returns>
		[HttpPost]
		[ActionName("ObtenerComprobantes")]
		public Comprobantes ObtenerComprobantes(ComprobantesModel opciones)
		{
			// The posted model is passed straight through, including its Pagina and Registros
			// paging values, so any paging defaults come from the model or the data layer.
			return BMCajas.ObtenerComprobantes(opciones.Tipo, opciones.IdMovimiento, opciones.IdVenta, opciones.IdRazonSocial,
				opciones.IdDireccion, opciones.Serie, opciones.Folio, opciones.FechaInicial, opciones.FechaFinal, opciones.Origen, opciones.Status,
				opciones.Pagina, opciones.Registros);
		}

		/// <summary>
		/// Ejemplo para probar el método http://localhost/Nyx/api/Comprobantes/ObtenerFacturasPorCliente/?idCliente=7395&tipo=4
		/// </summary>
		/// <param name="idCliente">Identificador del cliente</param>
		/// <param name="tipo">Tipo de comprobante</param>
		/// <returns>Obtiene las facturas de un cliente</returns>
		[HttpGet]
		[ActionName("ObtenerFacturasPorCliente")]
		public Comprobantes ObtenerFacturasPorCliente(UInt32 idCliente, TipoComprobante tipo)
		{
			return BMCajas.ObtenerComprobantesPorCliente(idCliente, tipo);
		}

		/// <summary>
		/// Ejemplo para probar el método http://localhost/Nyx/api/Comprobantes/GuardarComprobante/
		/// </summary>
		/// <param name="opciones"></param>
		/// <returns>Regresa el comprobante</returns>
		[HttpPost]
		[ActionName("GuardarComprobante")]
		public Comprobante GuardarComprobante(GuardarComprobanteModel opciones)
		{
			// The second argument is always zero from this endpoint. On success the same object
			// the client posted is sent back, so any values set during the save show up only if
			// the save writes them onto that instance. A false result becomes null.
			return BMCajas.GuardarComprobante(opciones.IdCliente, 0, opciones.Comprobante) ? opciones.Comprobante : null;
		}
		/// <summary>
		/// Guarda una nota de credito
		/// </summary>
		/// <param name="opciones">Opciones para guardar nota de crédtio</param>
		/// <returns>Nota de credito guardada</returns>
		[HttpPost]
		[ActionName("GuardarNotaCredito")]
		public Comprobante GuardarNotaCredito(GuardarComprobanteModel opciones)
		{
			// Unlike GuardarComprobante and ProcesarNotaCredito, this call takes no fixed zero
			// argument. The posted credit note is returned on success and null on failure.
			return BMCajas.GuardarNotaCredito(opciones.IdCliente, opciones.Comprobante)? opciones.Comprobante : null;
		}
		/// <summary>
		/// Procesa una nota de credito
		/// </summary>
		/// <param name="opciones">Opciones para procesar nota de crédito</param>
		/// <returns>Nota de credito procesada</returns>
		[HttpPost]
		[ActionName("ProcesarNotaCredito")]
		public Comprobante ProcesarNotaCredito(GuardarComprobanteModel opciones)
		{
			// The middle argument is always zero here, as in GuardarComprobante. The posted object
			// is echoed back only when processing succeeds.
			return BMCajas.ProcesarNotaCredito(opciones.IdCliente, 0, opciones.Comprobante) ? opciones.Comprobante : null;
		}

		/// <summary>
		/// Ejemplo para probar el método http://localhost/Nyx/api/Comprobantes/GenerarComprobantes/?idVenta=27
		/// </summary>
		/// <param name="idVenta">Identificador de la venta</param>
		/// <returns>Regresa los comprobantes de una venta</returns>
		[HttpGet]
		[ActionName("GenerarComprobantes")]
		public ComprobantesVentaModel GenerarComprobantes(uint idVenta, uint idMovimientoCaja)
		{
			// The vouchers are generated before the sale is read, so the Venta returned reflects
			// its state after generation. Keep this order if Venta must include the generated
			// vouchers.
			return new ComprobantesVentaModel()
			{
				Comprobantes = BMCajas.GenerarComprobantePorVenta(idVenta, idMovimientoCaja),
				Venta = BMVentas.ObtenerVenta(idVenta)
			};
		}

		/// <summary>
		/// Genera los comprobantes de acuerdo a el importe de las comisiones de una venta y el metodo de pago elegido
		/// </summary>
		/// <param name="opciones"></param>
		/// <returns>Comprobantes generados correspondiente a las comisiones de una venta</returns>
		[HttpPost]
		[ActionName("GenerarComprobantePorComisiones")]
		public Comprobante GenerarComprobantePorComisiones(ComprobanteComisionesModel opciones)
		{
			// The time is captured once and passed as both date arguments, so the two are always
			// the same instant.
			DateTime fecha = DateTime.Now;
			return BMCajas.GenerarComprobantePorComisiones(opciones.IdMovimiento, opciones.IdSucursal, fecha, fecha,opciones.Comisiones);
		}

		/// <summary>
		/// Este metodo ser utiliza en "L1082 pagar comprobantes" para cada vez que el usuario va a emitir pagos de un comprobante
		/// </summary>
		/// <param name="opciones"></param>
		/// <returns></returns>
		[HttpPost]
		[ActionName("EmitirComprobante")]
		public Comprobante EmitirComprobante(EmitirComprobanteModel opciones)
		{
			// The fixed zero argument is sent on every call. The preview flag is passed on
			// unchanged, so whether anything is stored for a preview depends on EmitirComprobante.
			return BMCajas.EmitirComprobante(opciones.comprobante, opciones.email, opciones.t1, opciones.t2, opciones.t3, 0,opciones.preview);
		}

		/// <summary>
		/// This updates a voucher payment and returns the sale together with all of its payments,
		/// but only when the resulting payment is Cobrado.
		/// </summary>
		[HttpPost]
		[ActionName("ActualizarPagoComprobante")]
		public PagosComprobantesModel ActualizarPagoComprobante(PagoSustitucionModel opciones)
		{
			Pago pago = BMCajas.ActualizarPagoComprobante(opciones.Comprobante, opciones.MetodoPago, opciones.Cheque, opciones.IdMovimiento);
			// A null payment or any status other than Cobrado returns null, so a client cannot
			// tell a failed update from one that was not charged.
			if (pago != null && pago.Status == StatusPago.Cobrado)
			{
				Venta venta = BMVentas.ObtenerVenta(pago.IdVenta);
				return new PagosComprobantesModel()
				{
					Venta = venta,
					Pagos = BMCajas.ObtenerPagosPorVenta(venta.Id)
				};
			}
			else
				return null;
		}
		/// <summary>
		/// Cancela un comprobante
		/// </summary>
		/// <returns>Regresa el comprobante cancelado en caso de no tener errores en caso contrario regresa null</returns>
		[HttpGet]
		[ActionName("CancelarComprobante")]
		public Comprobante CancelarComprobante(uint id)
		{
			// Cancellation and the response are both left to the data layer. Per the summary, null
			// means the cancel did not go through.
			return BMCajas.CancelarComprobante(id);
		}
		
		/// <summary>
		/// Verifica que los comprobantes que uno debería tener por una venta, sean validos
		/// es decir que equivalgan al total de la venta sin restar los comprobantes cancelados
		/// </summary>
		/// <param name="id">Identificador de la venta</param>
		/// <returns>Regresa los comprobantes correctamente creados en el sistema para esta venta</returns>
		[HttpGet]
		[ActionName("VerificarComprobantesCanceladosPorVenta")]
		public Comprobantes VerificarComprobantesCanceladosPorVenta(UInt32 id)
		{

			// Verification runs first and its result is ignored. The list below is read afterwards
			// so that it reflects any changes the verification made.
			BMCajas.VerificarComprobantesCanceladosPorVenta(id);
			// The first argument is always zero here. The id is the sale id, not a voucher id.
			return BMCajas.ObtenerComprobantesPorVenta(0, id);
		}
		#endregion
		#region Conceptos
		/// <summary>
		/// Obtiene un concepto por el id
		/// </summary>
		/// <param name="id">Identificador del concepto</param>
		/// <returns>Regresa un concepto definido</returns>
		[HttpGet]
		[ActionName("ObtenerConcepto")]
		public Concepto ObtenerConcepto(UInt32 id)
		{
			return BMCajas.ObtenerConcepto(id);
		}
		/// <summary>
		/// This returns the line item for one article within one voucher, identified by both ids
		/// together.
		/// </summary>
		[HttpGet]
		[ActionName("ObtenerConceptoPorArticulo")]
		public Concepto ObtenerConceptoPorArticulo(uint idComprobante, uint idArticulo)
		{
			return BMCajas.ObtenerConceptoPorArticulo(idComprobante, idArticulo);
		}
		/// <summary>
		/// Obtiene todos los conceptos de un comprobante
		/// </summary>
		/// <param name="idComprobante">Identificador de un comprobante</param>
		/// <returns>Regresa todos los conceptos de un comprobante</returns>
		[HttpGet]
		[ActionName("ObtenerConceptos")]
		public Conceptos ObtenerConceptos(UInt32 idComprobante)
		{
			return BMCajas.ObtenerConceptos(idComprobante);
		}
		/// <summary>
		/// Guarda o actualiza un concepto
		/// </summary>
		/// <param name="registro">Concepto para guardar o actualizar</param>
		/// <returns>Regresa el concepto guardado en caso de no tener errores en caso contrario regresa null</returns>
		[HttpPost]
		[ActionName("GuardarConcepto")]
		public Concepto GuardarConcepto(Concepto registro)
		{
			// The posted line item is returned on success, and null on failure.
			return BMCajas.GuardarConcepto(registro) ? registro : null;
		}
		/// <summary>
		/// Elimina un concepto
		/// </summary>
		/// <param name="id">Identificador del concepto a eliminar</param>
		/// <returns>Regresa verdadero en caso de guardar el registro correctamente, en caso contrario regresa falso</returns>
		[HttpGet]
		[ActionName("EliminarConcepto")]
		public Boolean EliminarConcepto(UInt32 id)
		{
			return BMCajas.EliminarConcepto(id);
		}
		/// <summary>
		/// Elimina todos los conceptos de un comprobante
		/// </summary>
		/// <param name="idComprobante">Identificador del comprobante</param>
		/// <returns>Regresa verdadero en caso de guardar el registro correctamente, en caso contrario regresa falso</returns>
		[HttpGet]
		[ActionName("EliminarConceptos")]
		public Boolean EliminarConceptos(UInt32 idComprobante)
		{
			return BMCajas.EliminarConceptos(idComprobante);
		}

		#endregion
	}
}
