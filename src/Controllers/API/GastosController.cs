using Telnotra.Security;
using Nyx.Entities;
using Nyx.Models;
using System;
using System.Web;
using System.Web.Http;

namespace Nyx.Controllers.API
{
	using DataLibrary = Nyx.DataLibrary.BMGastos;
	/// <summary>
	/// Every expense action requires the class-level authorization attribute.
	/// </summary>
	[TelnotraAuthorizeAPI]
	public class GastosController : ApiController
	{
		/// <summary>
		/// Obtiene un Gasto por el id
		/// </summary>
		/// <param name="id">id de el Gasto a devolver</param>
		/// <returns>Regresa un objeto tipo Gasto por el id</returns>
		[HttpGet]
		[ActionName("ObtenerGasto")]
		public Gasto ObtenerGasto(uint id)
		{
			return DataLibrary.ObtenerGastoPorId(id);
		}

		/// <summary>
		/// Obtiene un Gasto usando un objeto Gasto, cargando todos los datos relacionados con el Gasto.
		/// </summary>
		/// <param name="registro">Objeto Gasto, con el identificador defnido</param>
		/// <returns>Regresa un objeto con todos los datos de el Gasto que se haya indicado por el identificador.</returns>
		[HttpPost]
		[ActionName("ObtenerGasto")]
		public Boolean ObtenerGasto(Gasto registro)
		{
			// This shares its action name with the GET overload and is told apart only by the HTTP
			// verb. Only a bool is returned, so any loaded data must be read from the object the
			// data layer fills in.
			return DataLibrary.ObtenerGastoPorId(registro);
		}

		/// <summary>
		/// Obtiene Gastos usando varias opciones
		/// </summary>
		/// <param name="opciones">Opciones para filtrar </param>
		/// <returns>Gastos filtrados</returns>
		[HttpPost]
		[ActionName("ObtenerGastos")]
		public GastosComprobante ObtenerGastos(BusquedaGastosModel opciones)
		{
			// The filter values live on the nested Gasto. Without it the endpoint returns null
			// instead of an unfiltered list.
			Gasto gasto = opciones.Gasto;
			if (gasto != null)
				return DataLibrary.ObtenerGastos(gasto.FechaInicio, gasto.FechaFin, gasto.IdAutoriza, gasto.IdSede,
					opciones.FolioInicial, opciones.FolioFinal, gasto.Origen, gasto.Status, opciones.Pagina, opciones.Registros);
			return null;
		}

		/// <summary>
		/// Obtiene Gastos que pertenezcan a un proceso para aplicar devolución
		/// </summary>
		/// <param name="opciones">Opciones para filtrar </param>
		/// <returns>Gastos filtrados por proceso y status</returns>
		[HttpPost]
		[ActionName("ObtenerGastosPorProcesoStatus")]
		public GastosComprobante ObtenerGastosPorProcesoStatus(BusquedaGastosModel opciones)
		{
            // This uses the same null-Gasto rule as ObtenerGastos. Operacion, Proceso and
            // StatusDevolucion come from the outer model, not from Gasto.
            Gasto gasto = opciones.Gasto;
            if (gasto != null)
                return DataLibrary.ObtenerGastosPorProcesoStatusPagos(opciones.Operacion, gasto.FechaInicio, gasto.FechaFin, gasto.IdAutoriza, gasto.IdSede,
                    opciones.FolioInicial, opciones.FolioFinal, gasto.Origen, gasto.Status, opciones.Proceso, opciones.StatusDevolucion,opciones.Pagina, opciones.Registros);
            return null;
        }

		/// <summary>
		/// Guarda o actualiza un Gasto
		/// </summary>
		/// <param name="registro">Registro de tipo Gasto que se va a guardar en el sistema.</param>
		/// <returns>Regresa el registro ingresado indicando el registro guardado en caso de que haya sido exitoso la operación, en caso contrario regresa NULL</returns>
		[HttpPost]
		[ActionName("GuardarGasto")]
		public Gasto GuardarGasto(GastoModel registro)
		{
			// The expense is saved first so its Id is available for linking installations.
			if (DataLibrary.GuardarGasto(registro.Gasto))
			{
                // When no installations are sent, linking is skipped and the save alone counts as
                // success.
                if(registro.Instalaciones!=null)
				if (!DataLibrary.VincularInstalaciones(registro.Gasto.Id, registro.Instalaciones)) return null;

				return registro.Gasto;
			}

            return null;
		}

		public Boolean CancelarGasto()
		{
			return true;
		}

		public Boolean ObtenerComprobacionesGasto()
		{
			return true;
		}

		/// <summary>
		/// Obtiene las comprobaciones realizadas de acuerdo a una factura
		/// </summary>
		/// <param name="idFactura">Identificador de la factura a obtener las comprobaciones de gasto</param>
		/// <returns>Comprobación de gasto realizada</returns>
		[HttpGet]
		[ActionName("ObtenerComprobacionesPorFactura")]
		public Comprobaciones ObtenerComprobacionesPorFactura(UInt32 idFactura)
		{
			return DataLibrary.ObtenerComprobacionesPorFactura(idFactura);
		}

		public Boolean ObtenerComprobacionesPorGasto()
		{
			return true;
		}

		/// <summary>
		/// Método para comprobar un gasto.
		/// </summary>
		/// <param name="opciones">Indicación de las opciones de Gastos</param>
		[HttpPost]
		[ActionName("GuardarComprobacionGasto")]
		public Comprobacion GuardarComprobacionGasto(GastosComprobacionModel opciones)
		{
			return DataLibrary.GuardarComprobacionGasto(opciones.Gasto, opciones.Comprobacion) ? opciones.Comprobacion : null;
		}

		public Boolean CancelarComprobacionGasto()
		{
			return true;
		}
		
		/// <summary>
		/// Obtiene la información del gasto: el gasto en si, las facturaciones asignadas.
		/// </summary>
		/// <param name="id">Identificador de gasto</param>
		/// <returns>Regresa la información del gasto</returns>
		[HttpGet]
		[ActionName("ObtenerInfoGasto")]
		public InfoGastoModel ObtenerInfoGasto(uint id)
		{
			// Proof records are attached to the expense itself, while invoices, installations and
			// refunds go into separate model fields.
			Gasto registro = DataLibrary.ObtenerGastoPorId(id);
			if (registro != null)
			{
				registro.Comprobaciones = DataLibrary.ObtenerComprobacionesPorGasto(registro.Id);
				return new InfoGastoModel()
				{
					Gasto = registro,
					Facturas = DataLibrary.ObtenerFacturasAsignadasPorGasto(registro.Id),
					Instalaciones = DataLibrary.ObtenerInstalacionesPorGasto(registro.Id),
					Devoluciones = DataLibrary.ObtenerDevolucionesPorGasto(registro.Id)
				};
			}
			else
				return null;
		}

		/// <summary>
		/// Metodo para procesar un gasto.
		/// </summary>
		/// <param name="registro">Gasto a procesar</param>
		[HttpPost]
		[ActionName("ProcesarGasto")]
		public InfoGastoModel ProcesarGasto(Gasto registro)
		{
			// On success the model carries only the expense, its proof records and its invoices.
			// Installations and refunds are left unset, unlike ObtenerInfoGasto.
			if (DataLibrary.ProcesarGasto(registro))
			{
				registro.Comprobaciones = DataLibrary.ObtenerComprobacionesPorGasto(registro.Id);
				return new InfoGastoModel()
				{
					Gasto = registro,
					Facturas = DataLibrary.ObtenerFacturasAsignadasPorGasto(registro.Id)
				};
			}
			else
				return null;
		}

		/// <summary>
		/// Método para asignar la relación entre una entidad Facturación y un registro de Gasto.
		/// </summary>
		/// <param name="opciones">Opciones con el identificador de un Gasto (opciones.Gasto.Id) y los identificadores de las facturaciones que se van a agregar.</param>
		[HttpPost]
		[ActionName("AsignarFacturasGasto")]
		public InfoGastoModel AsignarFacturasGasto(AsignarFacturasModel opciones)
		{
			// opciones.Gasto must not be null, because its Id is read to reload the assigned
			// invoices.
			if (DataLibrary.AsignarFacturas(opciones.Gasto, opciones.Ids))
				return new InfoGastoModel()
				{
					Gasto = opciones.Gasto,
					Facturas = DataLibrary.ObtenerFacturasAsignadasPorGasto(opciones.Gasto.Id)
				};
			else
				return null;
		}

		/// <summary>
		/// Método para obtener los registros de prorrateos
		/// de una comprobacion de gasto.
		/// </summary>
		/// <param name="id">Identificador de la comprobacion de gasto a obtener sus prorrateos</param>
		/// <returns>Regresa los registros de prorrateos.</returns>
		[HttpGet]
		[ActionName("ObtenerProrrateoPorComprobacion")]
		public Prorrateos ObtenerProrrateoPorComprobacion(uint id)
		{
			return DataLibrary.ObtenerProrrateosPorComprobacion(id);
		}

		/// <summary>
		/// Método para aplicar prorrateos a una comprobación de gasto.
		/// </summary>
		/// <param name="registros">Registros de prorrateos que se deseen aplicar.</param>
		/// <returns>Regresa los registros de prorrateos ya aplicados.</returns>
		[HttpPost]
		[ActionName("AplicarProrrateos")]
		public Prorrateos AplicarProrrateos(Prorrateos registros)
		{
			return DataLibrary.AplicarProrrateos(registros);
		}

		[HttpGet]
		[ActionName("EliminarSucursalProrrateo")]
		public Prorrateos EliminarSucursalProrrateo(UInt32 IdProrrateo)
		{
			return DataLibrary.EliminarSucursalProrrateo(IdProrrateo);
		}
		
		[HttpPost]
		[ActionName("AutorizarGastos")]
		public Boolean AutorizarGastos(uint[] ids)
		{
			return DataLibrary.AutorizarGastos(ids);
		}

		[HttpGet]
		[ActionName("ActualizarProrrateo")]
		public Prorrateos ActualizarProrrateo(UInt32 idConcepto)
		{
			// The two extra arguments are always null from this endpoint.
			return DataLibrary.ActualizarProrrateo(idConcepto, null, null);
		}

		[HttpGet]
		[ActionName("EliminarNoComprobable")]
		public Comprobacion EliminarNoComprobable(UInt32 idConcepto)
		{
			return DataLibrary.EliminarNoComprobable(idConcepto);
		}
		
		[HttpPost]
		[ActionName("DesasignarFactura")]
		public Boolean DesasignarFactura(ComprobanteProveedor registro)
		{
			return DataLibrary.DesasignarFactura(registro);
		}

		/// <summary>
		/// Obtiene las devoluciones de comprobacion de compras
		/// que estan pagadas
		/// </summary>
		/// <returns></returns>
		[HttpGet]
		[ActionName("ObtenerDevolucionesPorGasto")]
		public Devoluciones ObtenerDevolucionesPorGasto(UInt32 idGasto)
		{
			return DataLibrary.ObtenerDevolucionesPorGasto(idGasto);
		}
				
		/// <summary>
		/// Actualiza un registros de devolucion de Comprobacion de COmpras
		/// </summary>
		/// <param name="opciones">Identificador de la devolucion, metodo de pago, importe con el cual se paga y número de cheque.</param>
		/// <returns>Regresa el registro que se edito si dio exitoso la operación, en caso de no lograrlo regresa null.</returns>
		[HttpPost]
		[ActionName("AplicarDevolucion")]
		public InfoGastoModel AplicarDevolucion(AplicarDevolucionModel opciones)
		{
			// Success is judged by the returned status, not just by a non-null result. Only
			// Aplicada reloads the expense and its refunds.
			Devolucion devolucion = DataLibrary.AplicarDevolucion(opciones.IdDevolucion, opciones.IdMetodo, opciones.Importe, opciones.Cheque);
			if (devolucion != null && devolucion.Status == StatusDevolucion.Aplicada)
			{
				UInt32 idGasto = devolucion.IdGasto;
				Gasto gasto = DataLibrary.ObtenerGastoPorId(idGasto);
				return new InfoGastoModel()
				{
					Gasto = gasto,
					Devoluciones = DataLibrary.ObtenerDevolucionesPorGasto(gasto.Id)
				};
			}
			else
				return null;
		}
		
		/// <summary>
		/// Cancela una devolucion de Compras en caso de esta aplicada
		/// </summary>
		/// <param name="id">identificador de la devolucion</param>
		/// <returns>Regresa la devolucion que se realizo su proceso en caso de no tener problemas en caso contrario regresa null</returns>
		[HttpGet]
		[ActionName("DesaplicarDevolucion")]
		public InfoGastoModel DesaplicarDevolucion(UInt32 id)
		{
			Devolucion devolucion = DataLibrary.DesaplicarDevolucion(id);
			// After a refund is unapplied, Procesada is the status treated as success. Any other
			// status returns null.
			if (devolucion != null && devolucion.Status == StatusDevolucion.Procesada)
			{
				Gasto gasto = DataLibrary.ObtenerGastoPorId(devolucion.IdGasto);
				return new InfoGastoModel()
				{
					Gasto = gasto,
					Devoluciones = DataLibrary.ObtenerDevolucionesPorGasto(gasto.Id)
				};
			}
			else
				return null;
		}

		/// <summary>
		/// Cancela un gasto que esta por procesar
		/// </summary>
		/// <param name="id">Identificador de el gasto a cancelar</param>
		/// <returns>Regresa el registro del gasto, que paso a cancelar</returns>
		[HttpGet]
		[ActionName("Cancelar")]
		public InfoGastoModel Cancelar(UInt32 id)
		{
			// A non-null result is not enough on its own; the status is checked as well before the
			// response is built.
			Gasto registro = DataLibrary.Cancelar(id);
			if (registro != null)
			{
				if (registro.Status != StatusGasto.CANCELADO) return null;//por alguna extraña razón no se cancela
				//el gasto
				registro.Comprobaciones = DataLibrary.ObtenerComprobacionesPorGasto(registro.Id);
				return new InfoGastoModel { Gasto = registro };
			}
			else
				return null;
		}

		/// <summary>
		/// Procesa la comprobacion de un gasto realizado por RRHH
		/// </summary>
		/// <param name="id">Identificador de el gasto</param>
		/// <returns>Regresa el registro del gasto con todas sus comprobaciones</returns>
		[HttpGet]
		[ActionName("ComprobarGasto")]
		public InfoGastoModel ComprobarGasto(UInt32 Id)
		{
			// The expense is reread after ComprobarGasto so the response shows the state it saved.
			if (DataLibrary.ComprobarGasto(Id))
			{
				Gasto registro = DataLibrary.ObtenerGastoPorId(Id);
				registro.Comprobaciones = DataLibrary.ObtenerComprobacionesPorGasto(registro.Id);
				return new InfoGastoModel() { Gasto = registro };
			}
			else
				return null;
		}

		/// <summary>
		/// Obtiene los centros de costos que tiene asignado un usuario
		/// </summary>
		/// <returns>Regresa los centros de costos de un usuario</returns>
		[HttpGet]
		[ActionName("CCPorUsuario")]
		public CCUsuarioModel CCPorUsuario()
		{
			// No user id is passed in. The data layer decides which cost centers belong to the
			// caller.
			return new CCUsuarioModel(DataLibrary.ObtenerCentrosPorIdPersonal());
		}
	}
}
