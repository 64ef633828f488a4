using Nyx.Entities;
using Nyx.Models;
using System;
using System.Web;
using System.Web.Http;
using Nyx.DataLibrary;
using Telnotra.Security;

namespace Nyx.Controllers.API
{
	/// <summary>
	/// Every installation action requires the class-level authorization attribute.
	/// </summary>
	[TelnotraAuthorizeAPI]
	public class InstalacionesController : ApiController
	{
		/// <summary>
		/// Obtiene una instalacion por el id
		/// </summary>
		/// <param name="id">id de la instalacion a devolver</param>
		/// <returns>Regresa una instalacion</returns>
		[HttpGet]
		[ActionName("ObtenerInstalacion")]
		public Instalacion ObtenerInstalacion(UInt32 id)
		{
			return BMInstalaciones.ObtenerInstalacion(id);
		}

		/// <summary>
		/// Obtiene las instalaciones por proveedor y factura
		/// </summary>
		/// <param name="idProveedor">Identificador del proveedor</param>
		/// <param name="factura">Factura de las instalaciones a devolver</param>
		/// <returns>Regresa las instalaciones</returns>
		[HttpGet]
		[ActionName("ObtenerInstalacionesPorFactura")]
		public Instalaciones ObtenerInstalacionesPorFactura(uint idProveedor, String factura)
		{
			
			// Installations are matched by both the supplier and the invoice text together.
			return BMInstalaciones.ObtenerInstalacionesPorFactura(idProveedor, factura);
		}

		/// <summary>
		/// Obtiene instalacions usando varias opciones
		/// </summary>
		/// <param name="opciones">Opciones para filtrar </param>
		/// <returns>Instalacions filtrados</returns>
		[HttpPost]
		[ActionName("ObtenerInstalaciones")]
		public Instalaciones ObtenerInstalaciones(InstalacionesModel opciones)
		{
			return BMInstalaciones.ObtenerInstalaciones(opciones.FechaInicial, opciones.FechaFinal, opciones.IdProveedor, opciones.Status, opciones.Pagina, opciones.Registros);
		}

		/// <summary>
		/// Guarda o actualiza una instalacion
		/// </summary>
		/// <param name="registro">Registro de tipo Instalacion que se va a guardar en el sistema.</param>
		/// <returns>Regresa el registro ingresado indicando el registro guardado en caso de que haya sido exitoso la operación, en caso contrario regresa NULL</returns>
		[HttpPost]
		[ActionName("GuardarInstalacion")]
		public Instalacion GuardarInstalacion(Instalacion registro)
		{
			return BMInstalaciones.GuardarInstalacion(registro) ? registro : null;
		}

		/// <summary>
		/// Cancela un registro de tipo instalacion
		/// </summary>
		/// <param name="id">Identificador del registro de tipo instalacion a cancelar</param>
		/// <returns>Regresa el registro cancelado</returns>
		[HttpGet]
		[ActionName("CancelarInstalacion")]
		public Instalacion CancelarInstalacion(UInt32 id)
		{
			// The record is reread after cancelling so the returned status is the stored one. A
			// failed cancel returns null.
			return BMInstalaciones.CancelarInstalacion(id) ? BMInstalaciones.ObtenerInstalacion(id) : null;
		}

		/// <summary>
		/// Obtiene el desglose de una instalación
		/// </summary>
		/// <param name="id">Identificador de la instalación a desglozar</param>
		/// <returns>Regresa la instalación y sus detalles</returns>
		[HttpGet]
		[ActionName("ObtenerDesgloseInstalacion")]
		public DesgloseInstalacionModel ObtenerDesgloseInstalacion(UInt32 id)
		{
			// This uses the overload with false, unlike ObtenerInstalacion. The breakdown details
			// come from a separate report query.
			Instalacion registro = BMInstalaciones.ObtenerInstalacion(id, false);
			if (registro != null)
				return new DesgloseInstalacionModel
				{
					Instalacion = registro,
					DesgloseDetalles = BMInstalaciones.ObtenerReporteInstalacion(registro.Id)
				};
			return null;
		}

		/// <summary>
		/// Obtiene un detalle de instalacion por id
		/// </summary>
		/// <param name="id">Identificador de un detalle de instalación</param>
		/// <returns>Regresa un detalle de instalación</returns>
		[HttpGet]
		[ActionName("ObtenerDetalleInstalacion")]
		public DetalleInstalacion ObtenerDetalleInstalacion(uint id)
		{
			return BMInstalaciones.ObtenerDetalleInstalacion(id);
		}

		/// <summary>
		/// Consulta la lista de detalles de instalación de acuerdo a una instalación
		/// </summary>
		/// <param name="idInstalacion">Identificador de la instalación de la que se requiere obtener los detalles</param>
		/// <returns>DetallesInstalacion, conjunto de detalles de instalación</returns>
		[HttpPost]
		[ActionName("ObtenerDetallesInstalacion")]
		public DetallesInstalacion ObtenerDetallesInstalacion(uint idInstalacion)
		{
			// Although this is POST, a simple uint parameter is bound from the URI by Web API
			// default rules, not from the body.
			return BMInstalaciones.ObtenerDetallesInstalacion(idInstalacion);
		}

		/// <summary>
		/// Obtiene los detalles de instalación de acuerdo a una venta
		/// </summary>
		/// <param name="idVenta">Identificador de la venta</param>
		/// <returns>Regresa todos los detalles de instalación de una venta</returns>
		[HttpGet]
		[ActionName("ObtenerDetallesInstalacionPorVenta")]
		public DetallesInstalacion ObtenerDetallesInstalacionPorVenta(uint idVenta)
		{
			return BMInstalaciones.ObtenerDetallesInstalacionPorVenta(idVenta);
		}

		/// <summary>
		/// Guarda o actualiza un detalle de instalación
		/// </summary>
		/// <param name="instalacion">Instalación con la lista de detalles que se va a guardar</param>
		/// <returns>Regresa la instalación indicando los detalles guardados en caso de que haya sido exitoso la operación, en caso contrario regresa NULL</returns>
		[HttpPost]
		[ActionName("GuardarDetalleInstalacion")]
		public Instalacion GuardarDetalleInstalacion(Instalacion instalacion)
		{
			// Only the first element of Detalles is saved. It is passed along with its parent
			// instalacion, and an empty list fails on this index.
			return BMInstalaciones.GuardarDetalleInstalacion(instalacion, instalacion.Detalles[0]) ? instalacion : null;
		}

		/// <summary>
		/// Cancela un registro de tipo detalle de instalación
		/// </summary>
		/// <param name="id">Identificador del registro de tipo detalle de instalación a cancelar</param>
		/// <returns>Regresa el registro cancelado</returns>
		[HttpGet]
		[ActionName("CancelarDetalleInstalacion")]
		public DetalleInstalacion CancelarDetalleInstalacion(UInt32 id)
		{
			// The detail is reloaded after cancelling so the caller sees the stored status.
			return BMInstalaciones.CancelarDetalleInstalacion(id) ? BMInstalaciones.ObtenerDetalleInstalacion(id): null;
		}
		/// <summary>
		/// This sends the posted details to the data layer and returns its availability result per
		/// article.
		/// </summary>
		[HttpPost]
		[ActionName("ValidarInstalacionesDisponiblesPorArticulo")]
		public DetallesVentaInstalacion ValidarInstalacionesDisponiblesPorArticulo(DetallesInstalacion detalles)
		{
			return BMInstalaciones.ValidarInstalacionesDisponiblesPorArticulo(detalles);
		}
	}
}
