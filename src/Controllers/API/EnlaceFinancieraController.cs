/*
 * Exposes one authorized Web API GET action that passes the requested status straight to the
 * common data library and returns its identification-type list unchanged.
 */
using Telnotra.Security;
using Nyx.Entities;
using Nyx.Models;
using System.Web;
using System.Web.Http;
using DataLibrary = Nyx.DataLibrary.BMCommon;

namespace Nyx.Controllers.API
{
	[TelnotraAuthorizeAPI]
	public class EnlaceFinancieraController : ApiController
	{
		[HttpGet]
		[ActionName("obtenerTipodeidentificacion")]
		public Tipodeidentificaciones obtenerTipodeidentificacion(Status status)
		{
			return DataLibrary.BMCommon.obtenerTipodeidentificacion(status);
		}
	}
}
