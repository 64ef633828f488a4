using Telnotra.Helpers;
using Telnotra.Security;
using Nyx.Entities;
using Nyx.Models;
using System;
using System.Web;
using System.Web.Http;

namespace Nyx.Controllers.API
{
	/// <summary>
	/// Every department and position action requires the class-level authorization attribute.
	/// </summary>
	[TelnotraAuthorizeAPI]
	public class RecursosHumanosController : ApiController
	{
		/*************************
		 * DEPARTAMENTOS
		 * *************************/
		#region DEPARTAMENTOS
		/// <summary>
		/// Ejemplo para probar el método http://localhost/Nyx/api/RecursosHumanos/ObtenerDepartamento/?id=1
		/// </summary>
		/// <param name="id">Identificador del departamento</param>
		/// <returns>Regresa un departamento específico</returns>
		[HttpGet]
		[ActionName("ObtenerDepartamento")]
		public Departamento ObtenerDepartamento(UInt32 id)
		{
			return Nyx.DataLibrary.BMRecursosHumanos.ObtenerDepartamento(id);
		}

		/// <summary>
		/// Ejemplo para probar el método http://localhost/Nyx/api/RecursosHumanos/ObtenerDepartamentos/?status=2
		/// </summary>
		/// <param name="status">Estatus del departamento: cuando el valor es 0 se cargan todos los departamentos; cuando el valor es 2 se cargan solo departamentos activos.</param>
		/// <returns>Regresa un listado de departamentos</returns>
		[HttpGet]
		[ActionName("ObtenerDepartamentos")]
		public Departamentos ObtenerDepartamentos(Status status)
		{
			return Nyx.DataLibrary.BMRecursosHumanos.ObtenerDepartamentos(status);
		}

		/// <summary>
		/// Ejemplo para probar el método http://localhost/Nyx/api/RecursosHumanos/ObtenerDepartamentosPorPersonal/?id=1
		/// </summary>
		/// <param name="id">Identificador del personal</param>
		/// <returns>Regresa un listado de los departamentos a los que pertenece un empleado.</returns>
		[HttpGet]
		[ActionName("ObtenerDepartamentosPorPersonal")]
		public Departamentos ObtenerDepartamentosPorPersonal(UInt32 id)
		{
			return Nyx.DataLibrary.BMRecursosHumanos.ObtenerDepartamentosPorEmpleado(id);
		}

		/// <summary>
		/// Guarda un registro del tipo Departamento
		/// </summary>
		/// <param name="registro">Registro de tipo Departamento que se va a guardar en el sistema.</param>
		/// <returns>Regresa el registro ingresado indicando el registro guardado en caso de que haya sido exitoso la operación, en caso contrario regresa NULL</returns>
		[HttpPost]
		[ActionName("GuardarDepartamento")]
		public Departamento GuardarDepartamento(Departamento registro)
		{
			return Nyx.DataLibrary.BMRecursosHumanos.GuardarDepartamento(registro) ? registro : null;
		}

		/// <summary>
		/// Cancela un departamento. NO SE PUEDE cancelar un departamento si tiene un personal vinculado.
		/// </summary>
		/// <param name="id">Identificador del departamento a cancelar</param>
		/// <returns>Regresa el id del departamento cancelado.</returns>
		[HttpGet]
		[ActionName("CancelarDepartamento")]
		public Departamento CancelarDepartamento(UInt32 id)
		{
			// The department is reloaded after cancelling so the response carries the stored
			// status. A refused cancel, such as one with linked staff, returns null.
			return Nyx.DataLibrary.BMRecursosHumanos.CancelarDepartamento(id) ? Nyx.DataLibrary.BMRecursosHumanos.ObtenerDepartamento(id) : null;
		}

		/// <summary>
		/// Cancela varios departmentos. Los departamentos los cuáles no tienen un personal vinculado
		/// pueden ser cancelados, todos en una lista de departamentos se cancela y todos los que se puedieron cancelar
		/// se indicarán en el objeto que regresa el método. De hecho el objeto Departamentos regresa una lista
		/// llamada RegistrosModificados donde indica exactamente cuáles fueron los departamentos cancelados,
		/// e indica en el campo Status list departamentos cancelados, los demás quedan intactos, siguen en el mismo estado en el que estaban cuando se consultó.
		/// </summary>
		/// <param name="ids">Identificadores de los departamentos a cancelar</param>
		/// <returns>Regresa un objeto con los departamentos que se han cancelado y los que están activos porque no se pudieron cancelar.</returns>
		[HttpGet]
		[ActionName("CancelarDepartamentos")]
		public Departamentos CancelarDepartamentos(UInt32[] ids)
		{
			// When model binding leaves the array null, the first query string value is parsed no
			// matter what its key is. With no query string at all, null is passed on.
			if (ids == null && HttpContext.Current.Request.QueryString.Count > 0)
				ids = Utilities.FromStringToUIntArray(HttpContext.Current.Request.QueryString[0]);

			// The result lists in RegistrosModificados which departments were actually cancelled.
			// The others are returned unchanged.
			return Nyx.DataLibrary.BMRecursosHumanos.CancelarDepartamentos(ids);
		}
		#endregion
		/*************************
		 * PUESTOS
		 * *************************/
		#region PUESTOS
		/// <summary>
		/// Ejemplo para probar el método http://localhost/Nyx/api/RecursosHumanos/ObtenerPuesto/?id=4
		/// </summary>
		/// <param name="id">Identificador del puesto</param>
		/// <returns>Regresa un puesto específico</returns>
		[HttpGet]
		[ActionName("ObtenerPuesto")]
		public Puesto ObtenerPuesto(UInt32 id)
		{
			return Nyx.DataLibrary.BMRecursosHumanos.ObtenerPuesto(id);
		}

		/// <summary>
		/// Ejemplo para probar el método http://localhost/Nyx/api/RecursosHumanos/ObtenerPuestos/?status=2
		/// </summary>
		/// <param name="status">Estatus del puesto: cuando el valor es 0 se cargan todos los puestos; cuando el valor es 2 se cargan solo puestos activos.</param>
		/// <returns>Regresa un listado de puestos</returns>
		[HttpGet]
		[ActionName("ObtenerPuestos")]
		public Puestos ObtenerPuestos(Status status)
		{
			return Nyx.DataLibrary.BMRecursosHumanos.ObtenerPuestos(status);
		}

		/// <summary>
		/// Ejemplo para probar el método http://localhost/Nyx/api/RecursosHumanos/ObtenerPuestosPorPersonal/?id=1
		/// </summary>
		/// <param name="id">Identificador del personal</param>
		/// <returns>Regresa un listado de los puestos que tiene un empleado</returns>
		[HttpGet]
		[ActionName("ObtenerPuestosPorPersonal")]
		public Puestos ObtenerPuestosPorPersonal(UInt32 id)
		{
			return Nyx.DataLibrary.BMRecursosHumanos.ObtenerPuestosPorEmpleado(id);
		}

		/// <summary>
		/// Guarda un registro del tipo Puesto
		/// </summary>
		/// <param name="registro">Registro de tipo Puesto que se va a guardar en el sistema.</param>
		/// <returns>Regresa el registro ingresado indicando el registro guardado en caso de que haya sido exitoso la operación, en caso contrario regresa NULL</returns>
		[HttpPost]
		[ActionName("GuardarPuesto")]
		public Puesto GuardarPuesto(Puesto registro)
		{
			return Nyx.DataLibrary.BMRecursosHumanos.GuardarPuesto(registro) ? registro : null;
		}

		/// <summary>
		/// Cancela un puesto. NO SE PUEDE cancelar un puesto si tiene un personal vinculado.
		/// </summary>
		/// <param name="id">Identificador del puesto a cancelar</param>
		/// <returns>Regresa el id del puesto cancelado.</returns>
		[HttpGet]
		[ActionName("CancelarPuesto")]
		public Puesto CancelarPuesto(UInt32 id)
		{
			// The position is reread after cancelling so the response reflects the saved status. A
			// refused cancel returns null.
			return Nyx.DataLibrary.BMRecursosHumanos.CancelarPuesto(id) ? Nyx.DataLibrary.BMRecursosHumanos.ObtenerPuesto(id) : null;
		}

		/// <summary>
		/// Cancela varios puestos. Los puestos los cuáles no tienen un personal vinculado
		/// pueden ser cancelados, todos en una lista de puestos se cancela y todos los que se puedieron cancelar
		/// se indicarán en el objeto que regresa el método. De hecho el objeto Puestos regresa una lista
		/// llamada RegistrosModificados donde indica exactamente cuáles fueron los puestos cancelados,
		/// e indica en el campo Status list puestos cancelados, los demás quedan intactos, siguen en el mismo estado en el que estaban cuando se consultó.
		/// </summary>
		/// <param name="ids">Identificadores de los puestos a cancelar</param>
		/// <returns>Regresa un objeto con los puestos que se han cancelado y los que están activos porque no se pudieron cancelar.</returns>
		[HttpGet]
		[ActionName("CancelarPuestos")]
		public Puestos CancelarPuestos(UInt32[] ids)
		{
			// This uses the same fallback as CancelarDepartamentos: only the first query value is
			// parsed, whatever its key.
			if (ids == null && HttpContext.Current.Request.QueryString.Count > 0)
				ids = Utilities.FromStringToUIntArray(HttpContext.Current.Request.QueryString[0]);

			// Positions that could not be cancelled come back in their current state. Only the
			// ones listed in RegistrosModificados changed.
			return Nyx.DataLibrary.BMRecursosHumanos.CancelarPuestos(ids);
		}
		#endregion
	}
}
