/*
 * Exposes the distribution module over HTTP: postal codes, zones, vehicles, requests with their
 * details and deliveries, and transport orders. Each action forwards its arguments to a static
 * method of BMDistribucion, and in a few places of BMPersonal or BMSucursales, and returns that
 * result with no processing of its own. Save and process actions return the posted object when the
 * data layer reports true, and null otherwise. Single cancellations reread the record after a
 * successful cancel. Batch actions take an id array, or parse it from the query string when
 * binding leaves it null.
 */
using Nyx.Entities;
using Nyx.Models;
using System.Web;
using System.Web.Http;
using Telnotra.Helpers;
using Telnotra.Mail;
using Telnotra.Security;
using Entities =  Nyx.Entities; 
using BMDistribucion = Nyx.DataLibrary.BMDistribucion;
using BMPersonal = Nyx.DataLibrary.BMPersonal;
using BMSucursales = Nyx.DataLibrary.BMSucursales;  

namespace Nyx.Controllers.API
{
    /// <summary>
    /// The attribute sits on the class, so it applies to every action below.
    /// </summary>
    [TelnotraAuthorizeAPI]
    public class DistribucionController : ApiController
    {
        [HttpGet]
        [ActionName("ObtenerCodigoPostal")]
        public CodigoPostal ObtenerCodigoPostal(uint id)
        {
            return BMDistribucion.ObtenerCodigoPostal(id);
        }

        [HttpGet]
        [ActionName("ObtenerCodigosPostales")]
        public CodigosPostales ObtenerCodigosPostales(Status status)
        {
            // The two trailing arguments are fixed at zero, whereas ObtenerZonas and
            // ObtenerVehiculos forward caller-supplied pagina and registros in the same positions.
            // This endpoint therefore gives callers no paging control.
            return BMDistribucion.ObtenerCodigosPostales(status, 0, 0);
        }

        [HttpGet]
        [ActionName("ObtenerCodigosPostalesPorCiudad")]
        public CodigosPostales ObtenerCodigosPostalesPorCiudad(uint idCiudad, Status status)
        {
            return BMDistribucion.ObtenerCodigosPostalesPorCiudad(idCiudad, status);
        }

        [HttpGet]
        [ActionName("ObtenerCodigoPostalPorCodigo")]
        public CodigoPostal ObtenerCodigoPostalPorCodigo(uint codigo)
        {
            return BMDistribucion.ObtenerCodigoPostalPorCodigo(codigo);
        }

        [HttpPost]
        [ActionName("GuardarCodigoPostal")]
        public CodigoPostal GuardarCodigoPostal(CodigoPostal registro)
        {
            // The client gets back the same instance it posted, not a reread from storage. A false
            // result from the data layer becomes a null response body instead of an error status.
            if (BMDistribucion.GuardarCodigoPostal(registro)) return registro;
            else return null;
        }

        [HttpGet]
        [ActionName("CancelarCodigoPostal")]
        public CodigoPostal CancelarCodigoPostal(uint id)
        {
            // The record is read again only after the cancel succeeds, so the response shows its
            // state after cancellation. A failed cancel returns null without any read.
            if (BMDistribucion.CancelarCodigoPostal(id)) return BMDistribucion.ObtenerCodigoPostal(id);
            else return null;
        }
        
        [HttpGet]
        [ActionName("CancelarCodigosPostales")]
        public CodigosPostales CancelarCodigosPostales(uint[] ids)
        {
            // If the array did not bind from the request, the first query-string value, taken by
            // position and not by name, is parsed with Utilities.FromStringToUIntArray. If there
            // is no query string at all, ids stays null and is passed on as null.
            if (ids == null && HttpContext.Current.Request.QueryString.Count > 0) ids = Utilities.FromStringToUIntArray(HttpContext.Current.Request.QueryString[0]);
            return BMDistribucion.CancelarCodigosPostales(ids);
        }
        #region ZONAS
        [HttpGet]
        [ActionName("ObtenerZona")]
        public Zona ObtenerZona(uint id)
        {
            return BMDistribucion.ObtenerZona(id);
        }

        [HttpGet]
        [ActionName("ObtenerZonas")]
        public Zonas ObtenerZonas(Status status, uint pagina, uint registros)
        {
            return BMDistribucion.ObtenerZonas(status, pagina,registros);
        }

        [HttpGet]
        [ActionName("BuscarZonas")]
        public Zonas ObtenerZonasPorCiudad(string criterio, Status status, uint pagina, uint registros)
        {
            // Routing uses the ActionName, so clients call BuscarZonas even though the method has
            // another name. The criterio text is passed through unchanged.
            return BMDistribucion.BuscarZonas(criterio,status,pagina,registros);
        }

        [HttpPost]
        [ActionName("GuardarZona")]
        public Zona GuardarZona(Zona registro)
        {
            if (BMDistribucion.GuardarZona(registro)) return registro;
            else return null;
        }

        [HttpGet]
        [ActionName("CancelarZona")]
        public Zona CancelarZona(uint id)
        {
            // This follows the same cancel-then-reread pattern as CancelarCodigoPostal, so a
            // successful call returns the zone as it is stored after cancellation.
            if (BMDistribucion.CancelarZona(id)) return BMDistribucion.ObtenerZona(id);
            else return null;
        }

        [HttpGet]
        [ActionName("CancelarZonas")]
        public Zonas CancelarZonas(uint[] ids)
        {
            // The id-array fallback works as in CancelarCodigosPostales. Any extra query parameter
            // placed before the ids would be the one parsed.
            if (ids == null && HttpContext.Current.Request.QueryString.Count > 0) ids = Utilities.FromStringToUIntArray(HttpContext.Current.Request.QueryString[0]);
            return BMDistribucion.CancelarZonas(ids);
        }
        #endregion
        #region VEHICULOS
        [HttpGet]
        [ActionName("ObtenerVehiculo")]
        public Vehiculo ObtenerVehiculo(uint id)
        {
            return BMDistribucion.ObtenerVehiculo(id);
        }

        [HttpGet]
        [ActionName("ObtenerVehiculos")]
        public Vehiculos ObtenerVehiculos(Status status, uint pagina, uint registros)
        {
            return BMDistribucion.ObtenerVehiculos(status, pagina, registros);
        }

        [HttpPost]
        [ActionName("GuardarVehiculo")]
        public Vehiculo GuardarVehiculo(Vehiculo registro)
        {
            if (BMDistribucion.GuardarVehiculo(registro)) return registro;
            else return null;
        }

        [HttpGet]
        [ActionName("CancelarVehiculo")]
        public Vehiculo CancelarVehiculo(uint id)
        {
            if (BMDistribucion.CancelarVehiculo(id)) return BMDistribucion.ObtenerVehiculo(id);
            else return null;
        }

        [HttpGet]
        [ActionName("CancelarVehiculos")]
        public Vehiculos CancelarVehiculos(uint[] ids)
        {
            if (ids == null && HttpContext.Current.Request.QueryString.Count > 0) ids = Utilities.FromStringToUIntArray(HttpContext.Current.Request.QueryString[0]);
            return BMDistribucion.CancelarVehiculos(ids);
        }
        #endregion
        #region Peticiones
        [HttpGet]
        [ActionName("ObtenerPeticion")]
        public Peticion ObtenerPeticion(uint id, bool procesarEntregas, uint idSucursal)
        {
            // idSucursal is used only when procesarEntregas is true. The plain lookup ignores it.
            if(procesarEntregas) return BMDistribucion.ObtenerPeticionConEntregas(id,idSucursal);
            else  return BMDistribucion.ObtenerPeticion(id);
		}

		/// <summary>
		/// POST is used even though this only reads data, because Web API binds a complex parameter
		/// such as PeticionesModel from the request body. The body must be present, since every
		/// filter is read from opciones.
		/// </summary>
		[HttpPost]
		[ActionName("ObtenerPeticiones")]
		public Peticiones ObtenerPeticiones(PeticionesModel opciones)
		{
			// The date ranges, branch, status and paging values are passed straight through. Any
			// defaults or range checks happen inside BMDistribucion.
			return BMDistribucion.ObtenerPeticiones(opciones.FechaSolicitudInicial, opciones.FechaSolicitudFinal, opciones.FechaRequeridaInicial, opciones.FechaRequeridaFinal, opciones.IdSucursal, opciones.Status, opciones.Pagina, opciones.Registros);
		}

		[HttpPost]
		[ActionName("ObtenerPeticionesPorGrupo")]
		public Peticiones ObtenerPeticionesPorGrupo(PeticionesModel opciones)
		{
			// This takes the same arguments in the same order as ObtenerPeticiones. Only the
			// data-layer method called is different.
			return BMDistribucion.ObtenerPeticionesPorGrupo(opciones.FechaSolicitudInicial, opciones.FechaSolicitudFinal, opciones.FechaRequeridaInicial, opciones.FechaRequeridaFinal, opciones.IdSucursal, opciones.Status ,opciones.Pagina, opciones.Registros);
		}
		[HttpPost]
		[ActionName("ObtenerPeticionesConEntregas")]
		public Peticiones ObtenerPeticionesConEntregas(PeticionesModel opciones)
		{
			// This takes the same argument list again and calls the with-deliveries variant.
			// Callers choose the behavior by action name, not by a flag.
			return BMDistribucion.ObtenerPeticionesConEntregas(opciones.FechaSolicitudInicial, opciones.FechaSolicitudFinal, opciones.FechaRequeridaInicial, opciones.FechaRequeridaFinal, opciones.IdSucursal , opciones.Status , opciones.Pagina, opciones.Registros);
		}
		[HttpGet]
		[ActionName("ObtenerEntregasPorPeticiones")]
		public Entregas ObtenerEntregasPorPeticiones(uint[] ids)
		{
			// This uses the same positional query-string fallback as the batch cancel actions.
			// Here the ids are request ids, and the deliveries of those requests are returned.
			if(ids == null && HttpContext.Current.Request.QueryString.Count > 0) ids = Utilities.FromStringToUIntArray(HttpContext.Current.Request.QueryString[0]);
			return BMDistribucion.ObtenerEntregasPorPeticiones(ids);
		}

		[HttpPost]
        [ActionName("GuardarPeticion")]
        public Peticion GuardarPeticion(Peticion registro)
        {
            if (BMDistribucion.GuardarPeticion(registro)) return registro;
            else return null;
        }
        
		[HttpGet]
        [ActionName("CancelarPeticion")]
        public Peticion CancelarPeticion(uint id)
        {
            if (BMDistribucion.CancelarPeticion(id)) return BMDistribucion.ObtenerPeticion(id);
            else return null;
        }

        [HttpPost]
        [ActionName("ProcesarPeticion")]
        public Peticion ProcesarPeticion(Peticion registro)
        {
            // Like the save actions, this echoes the posted request on success and returns null on
            // failure.
            if (BMDistribucion.ProcesarPeticion(registro)) return registro;
            else return null;
        }

        [HttpGet]
        [ActionName("ObtenerDetallePeticion")]
        public DetallePeticion ObtenerDetallePeticion(uint id)
        {
            return BMDistribucion.ObtenerDetallePeticion(id);
        }

        [HttpGet]
        [ActionName("ObtenerDetallesPeticion")]
        public DetallesPeticion ObtenerDetallesPeticion(uint idPeticion)
        {
            return BMDistribucion.ObtenerDetallesPeticionPorPeticion(idPeticion);
        }

        [HttpPost]
        [ActionName("GuardarDetallePeticion")]
        public DetallePeticion GuardarDetallePeticion(DetallePeticion registro)
        {
            if (BMDistribucion.GuardarDetallePeticion(registro)) return registro;
            else return null;
        }

        [HttpGet]
        [ActionName("EliminarDetallePeticion")]
        public bool EliminarDetallePeticion(uint id)
        {
            // The data layer's boolean is returned as is. No record is reread after the delete.
            return BMDistribucion.EliminarDetallePeticion(id);
        }
        [HttpPost]
        [ActionName("AgregarDetallePeticion")]
        public PeticionEntregasModel AgregarDetallePeticion(PeticionDetalleModel opciones)
        {
			// The detail is copied into a local variable because C# cannot pass a property by ref.
			// The data layer gets a ref to det, not to opciones.Detalle.
			DetallePeticion det = opciones.Detalle;
            Entregas entrg = BMDistribucion.AgregarDetallePeticion(opciones.IdSucursal,opciones.Peticion, ref det);
            // The response pairs the request as posted with the deliveries that
            // AgregarDetallePeticion returned.
            return new PeticionEntregasModel() { Peticion = opciones.Peticion, Entregas = entrg };
        }

        [HttpPost]
        [ActionName("CambiarEntregasPeticion")]
        public Entregas CambiarEntregasPeticion(PeticionEntregasModel opciones)
        {
            // Only the request's Id is used, so opciones.Peticion must not be null. Its other
            // fields are ignored.
            return BMDistribucion.CambiarEntregasPeticion(opciones.Peticion.Id,opciones.Entregas);
        }
		#endregion

		#region Ordenes de Transporte
		[HttpGet]
		[ActionName("ObtenerInfoOrdenesTransporte")]
		public InfoModuloOrdenesModel ObtenerInfoOrdenesTransporte(uint idSucursal)
		{
			return new InfoModuloOrdenesModel
			{
				Choferes = BMPersonal.ObtenerEmpleadosPorSucursal(idSucursal),
				Vehiculos = BMDistribucion.ObtenerVehiculos(Status.Activo, 0, 0),
				SucursalesDelGrupo = BMSucursales.ObtenerSucursalesPorGrupo(idSucursal,TipoGrupo.Grupo,Status.Activo),
				Sucursales = BMSucursales.ObtenerSucursales(Status.Todos)
			};
		}
		[HttpGet]
		[ActionName("ObtenerOrdenTransporte")]
		public OrdenTransporte ObtenerOrdenTransporte(uint id)
		{
			return BMDistribucion.ObtenerOrdenTransporte(id);
		}

		[HttpPost]
		[ActionName("ObtenerOrdenesTransporte")]
		public OrdenesTransporte ObtenerOrdenesTransporte(OrdenesTransporteModel opciones)
		{
			// Every filter in OrdenesTransporteModel (vehicle, driver, km range, departure and
			// return date ranges, status, paging) is forwarded positionally. The argument order
			// must match BMDistribucion.ObtenerOrdenesTransporte exactly.
			return BMDistribucion.ObtenerOrdenesTransporte(opciones.IdSucursal, opciones.IdVehiculo, opciones.IdChofer, opciones.KmInicial, opciones.KmFinal, opciones.FechaSalidaInicial, opciones.FechaSalidaFinal, opciones.FechaRetornoInicial, opciones.FechaRetornoFinal, opciones.Status, opciones.Pagina, opciones.Registros);
		}

		[HttpPost]
		[ActionName("GuardarOrdenTransporte")]
		public OrdenTransporte GuardarOrdenTransporte(OrdenTransporte registro)
		{
			if (BMDistribucion.GuardarOrdenTransporte(registro)) return registro;
			else return null;
		}

		[HttpGet]
		[ActionName("CancelarOrdenTransporte")]
		public OrdenTransporte CancelarOrdenTransporte(uint id)
		{
			// Like the other single cancellations, this returns the order reread after a
			// successful cancel, or null.
			if (BMDistribucion.CancelarOrdenTransporte(id)) return BMDistribucion.ObtenerOrdenTransporte(id);
			else return null;
		}

		[HttpPost]
		[ActionName("ProcesarOrdenTransporte")]
		public OrdenTransporte ProcesarOrdenTransporte(OrdenTransporte registro)
		{
			// Processing and finalizing both return the posted order unchanged on success, not a
			// fresh read.
			if (BMDistribucion.ProcesarOrdenTransporte(registro)) return registro;
			else return null;
		}
		[HttpPost]
		[ActionName("FinalizarOrdenTransporte")]
		public OrdenTransporte FinalizarOrdenTransporte(OrdenTransporte registro)
		{
			if (BMDistribucion.FinalizarOrdenTransporte(registro)) return registro;
			else return null;
		}

		[HttpPost]
		[ActionName("CambiarOrigenEntrega")]
		public EntregasOrigen CambiarOrigenEntrega(OrdenTransporteEntregasModel opciones)
		{
			// The result type is EntregasOrigen, not the order. IdOrden, IdEntrega and the
			// Entregas list are all passed to the data layer.
			return BMDistribucion.CambiarOrigenEntregasPorOrdenTransporte(opciones.IdOrden, opciones.IdEntrega, opciones.Entregas);
		}

		[HttpPost]
		[ActionName("AsignarEntregasOrdenTransporte")]
		public OrdenTransporte AsignarEntregasOrdenTransporte(OrdenTransporteEntregasModel opciones)
		{
			// On success the response is opciones.Orden as posted. Only the boolean from the data
			// layer decides between it and null.
			if (BMDistribucion.AsignarEntregasOrdenTransporte(opciones.Orden, opciones.Entregas)) return opciones.Orden;
			else return null;
		}
		[HttpPost]
		[ActionName("DesasignarEntregasOrdenTransporte")]
		public bool DesasignarEntregasOrdenTransporte(OrdenTransporteEntregasModel opciones)
		{
			// Unlike the assign action, only the order's Id is used, and the boolean result is
			// returned directly. opciones.Orden must be non-null.
			return BMDistribucion.DesasignarEntregasOrdenTransporte(opciones.Orden.Id, opciones.Entregas);
		}

		[HttpGet]
		[ActionName("ObtenerEntregasPorOrigen")]
		public Entregas ObtenerEntregasPorOrigen(TipoOrigenEntrega origen, uint idOrigen)
		{
			return BMDistribucion.ObtenerEntregasPorOrigen(origen, idOrigen);
		}
		[HttpGet]
		[ActionName("ObtenerEntregasPorOrigenes")]
		public Entregas ObtenerEntregasPorOrigenes(TipoOrigenEntrega origen, uint[] ids)
		{
			// Unlike the other fallbacks, this reads the query value named "ids" instead of the
			// first one. The origen parameter also arrives in the query string and could come
			// first.
			if (ids == null && HttpContext.Current.Request.QueryString.Count > 0) ids = Utilities.FromStringToUIntArray(HttpContext.Current.Request.QueryString["ids"]);
			return BMDistribucion.ObtenerEntregasPorOrigenes(origen, ids);
		}
		#endregion
    }
}
