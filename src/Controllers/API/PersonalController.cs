/*
 * Exposes employee operations over HTTP, including lookup, filtered listing, password change, save
 * and cancel, and attendance check-in and check-out. Each action forwards directly to BMPersonal,
 * with the same conventions as the distribution controller: the posted object or null after a
 * save, and a reread after a single cancel.
 */
using Nyx.DataLibrary;
using Nyx.Entities;
using System.Web;
using System.Web.Http;
using Nyx.Models;
using Telnotra.Helpers;
using Telnotra.Mail;
using Telnotra.Security;
using BMPersonal = Nyx.DataLibrary.BMPersonal;

namespace Nyx.Controllers.API
{
    [TelnotraAuthorizeAPI]
    public class PersonalController : ApiController
    {
        [HttpGet]
        [ActionName("Obtener")]
        public Empleado Obtener(uint id)
        {
            return BMPersonal.ObtenerEmpleado(id);
        }

        [HttpPost]
        [ActionName("ObtenerEmpleados")]
        public Empleados ObtenerEmpleados(Empleado opciones)
        {
            // An Empleado instance, bound from the POST body, acts as the filter object.
            return BMPersonal.ObtenerEmpleados(opciones);
        }

        [HttpGet]
        [ActionName("ObtenerPorSucursal")]
        public Empleados ObtenerPorSucursal(uint id)
        {
            return BMPersonal.ObtenerEmpleadosPorSucursal(id);
        }
		[HttpPost]
		[ActionName("CambiarPassword")]
		public bool CambiarPassword(LoginModel cuenta)
		{
			// The user name and new password from LoginModel are forwarded unchanged, and the
			// success flag is returned.
			return BMPersonal.CambiarContraseña(cuenta.UserName, cuenta.Password);
		}

		[HttpPost]
        [ActionName("GuardarEmpleado")]
        public Empleado GuardarEmpleado(Empleado registro)
        {
            if(BMPersonal.GuardarEmpleado(registro)) return registro;
            else return null;
        }

        [HttpGet]
        [ActionName("CancelarEmpleado")]
        public Empleado CancelarEmpleado(uint id)
        {
            // After a successful cancel the employee is read again, so the response reflects the
            // cancelled state.
            if (BMPersonal.CancelarEmpleado(id)) return BMPersonal.ObtenerEmpleado(id);
            else return null;
        }

        [HttpGet]
        [ActionName("CancelarEmpleados")]
        public Empleados CancelarEmpleados(uint[] ids)
        {
            // If ids did not bind, the first query-string value, taken by position, is parsed into
            // the array.
            if (ids == null && HttpContext.Current.Request.QueryString.Count > 0) ids = Utilities.FromStringToUIntArray(HttpContext.Current.Request.QueryString[0]);
            return BMPersonal.CancelarEmpleados(ids);
        }

        [HttpGet]
        [ActionName("ObtenerPersonalAutorizaGasto")]
        public Empleados ObtenerPersonalAutorizaGasto()
        {
            return BMPersonal.ObtenerPersonalAutorizaGasto();
        }

        [HttpGet]
        [ActionName("ObtenerEntrada")]
        public Asistencia ObtenerEntrada()
        {
            // No employee id or date is passed. Which attendance entry is returned is decided
            // entirely inside BMPersonal.
            return BMPersonal.ObtenerEntrada();
        }
        [HttpGet]
        [ActionName("GuardarAsistenciaEntrada")]
        public bool GuardarAsistenciaEntrada(string observaciones)
        {
            // Only the observations text is sent, so the data layer decides whose check-in and
            // what time to record.
            return BMPersonal.GuardarAsistenciaEntrada(observaciones);
        }
        [HttpGet]
        [ActionName("GuardarAsistenciaSalida")]
        public bool GuardarAsistenciaSalida(MotivoAsistencia motivo, string observaciones)
        {
            // The check-out also carries a MotivoAsistencia reason along with the observations.
            return BMPersonal.GuardarAsistenciaSalida(motivo,observaciones);
        }
    }
}
