/*
 * Exposes branch (Sucursal) and region (Region) operations as Web API actions. Most actions
 * forward their arguments to a static BMSucursales method and return its result unchanged, and one
 * reaches BMAlmacenes instead. The branch save and the bulk assignment shape their own responses
 * from a bool result. Actions taking an id array fall back to parsing the raw query string when
 * model binding leaves the array null.
 */
using Nyx.DataLibrary;
using Nyx.Entities;
using Nyx.Helpers;
using System.Web;
using System.Web.Http;
using Telnotra.Helpers;
using Telnotra.Security;

namespace Nyx.Controllers.API
{
    /// <summary>
    /// Every action requires the TelnotraAuthorizeAPI check. The action names Obtener and
    /// ObtenerPorStatus map to overloaded methods.
    /// </summary>
    [TelnotraAuthorizeAPI]
    public class SucursalesController : ApiController
    {
        [HttpGet]
        [ActionName("Obtener")]
        public Sucursal Obtener(uint id)
        {
            return BMSucursales.ObtenerSucursal(id);
        }
        /// <summary>
        /// Here ObtenerPorStatus is a POST that reads a whole Sucursal from the body as filter
        /// criteria. RegionesController's action of the same name is a GET that takes only a
        /// Status.
        /// </summary>
        [HttpPost]
        [ActionName("ObtenerPorStatus")]
        public Sucursales Obtener(Sucursal criterios)
        {
            return BMSucursales.ObtenerSucursales(criterios);
        }

        [HttpGet]
        [ActionName("ObtenerPorPersonal")]
        public SucursalesPersonal ObtenerPorPersonal(Status status)
        {
            return BMSucursales.ObtenerSucursalesPorPersonal(status);
        }


        /// <summary>
        /// Returns an untyped DataSet from BMAlmacenes rather than a Sucursal collection.
        /// </summary>
        [HttpGet]
        [ActionName("Obtenercategorias")]
        public System.Data.DataSet Obtenercategorias()
        {
            return BMAlmacenes.Obtenercategorias();
        }


        /// <summary>
        /// The same BMSucursales lookup as ObtenerPorPersonal, but with an explicit person id
        /// passed along with the status.
        /// </summary>
        [HttpGet]
        [ActionName("ObtenerPorIdPersonal")]
        public SucursalesPersonal ObtenerPorIdPersonal(uint idPersonal, Status status)
        {
            return BMSucursales.ObtenerSucursalesPorPersonal(idPersonal, status);
        }

        [HttpGet]
        [ActionName("ObtenerSucursalesPorPersonalCompleta")]
        public SucursalesPersonal ObtenerSucursalesPorPersonalCompleta(Status status)
        {
            return BMSucursales.ObtenerSucursalesPorPersonalCompleta(status);
        }

        [HttpGet]
        [ActionName("ObtenerSucursalesPorPersonalCompletaServices")]
        public SucursalesPersonal ObtenerSucursalesPorPersonalCompletaServices(Status status)
        {
            return BMSucursales.ObtenerSucursalesPorPersonalCompletaServices(status);
        }

        [HttpGet]
        [ActionName("ObtenerPorGrupo")]
        public Sucursales ObtenerPorGrupo(uint idSucursal, TipoGrupo tipo, Status status)
        {
            return BMSucursales.ObtenerSucursalesPorGrupo(idSucursal, tipo, status);
        }

        [HttpGet]
        [ActionName("ObtenerPorCiudad")]
        public Sucursales ObtenerPorCiudad(uint idciudad, Status status)
        {
            return BMSucursales.ObtenerSucursalesPorCiudad(idciudad, status);
        }
        [HttpGet]
        [ActionName("ObtenerPorEstado")]
        public Sucursales ObtenerPorEstado(uint idestado, Status status)
        {
            return BMSucursales.ObtenerSucursalesPorEstado(idestado, status);
        }

        [HttpPost]
        [ActionName("Guardar")]
        public Sucursal Guardar(Sucursal registro)
        {
            // GuardarSucursal reports success only as a bool. On success the action returns the
            // same instance it received, and on failure it returns null.
            if (BMSucursales.GuardarSucursal(registro))
                return registro;
            else
                return null;
        }

        [HttpGet]
        [ActionName("Cancelar")]
        public Sucursal Cancelar(uint id)
        {
            return BMSucursales.CancelarSucursal(id);
        }

        [HttpGet]
        [ActionName("CancelarVarios")]
        public Sucursales CancelarVarios(uint[] ids)
        {
            // A uint[] may not bind from a GET query string, which leaves ids null. In that case
            // the first query-string value, whatever its key, is parsed with
            // FromStringToUIntArray. If ids did bind, or the query string is empty, ids goes to
            // CancelarSucursales as it is.
            if (ids == null && HttpContext.Current.Request.QueryString.Count > 0)
                ids = HttpContext.Current.Request.QueryString[0].FromStringToUIntArray();
            return BMSucursales.CancelarSucursales(ids);
        }

        [HttpGet]
        [ActionName("AsignarSucursalAPersonal")]
        public bool AsignarSucursalAPersonal(uint idSucursal, uint idPersonal, bool predeterminada)
        {
            return BMSucursales.AsignarSucursalAPersonal(idSucursal, idPersonal,predeterminada);
        }

        [HttpGet]
        [ActionName("AsignarSucursalesAPersonal")]
        public SucursalesPersonal AsignarSucursalesAPersonal(uint[] ids, uint idPersonal)
        {
            // The branch ids may also come as one "ids" value listing them.
            if (ids == null && HttpContext.Current.Request.QueryString.Count > 0)
                ids = HttpContext.Current.Request.QueryString["ids"].FromStringToUIntArray();

            if (BMSucursales.AsignarSucursalesAPersonal(ids, idPersonal))
                return BMSucursales.ObtenerSucursalesPorPersonal(idPersonal, Status.Todos);
            else
                return new SucursalesPersonal();
        }

        [HttpGet]
        [ActionName("EliminarSucursalDePersonal")]
        public bool EliminarSucursalDePersonal(uint idSucursal, uint idPersonal)
        {
            return BMSucursales.EliminarSucursalDePersonal(idSucursal, idPersonal);
        }
    }
    /// <summary>
    /// Every action requires the TelnotraAuthorizeAPI check. It follows the same action-name
    /// pattern as SucursalesController.
    /// </summary>
    [TelnotraAuthorizeAPI]
    public class RegionesController : ApiController
    {
        [HttpGet]
        [ActionName("Obtener")]
        public Region Obtener(uint id)
        {
            return BMSucursales.ObtenerRegion(id);
        }
        /// <summary>
        /// The two Obtener overloads are told apart only by their ActionName. This one takes just a
        /// Status from the query.
        /// </summary>
        [HttpGet]
        [ActionName("ObtenerPorStatus")]
        public Regiones Obtener(Status status)
        {
            return BMSucursales.ObtenerRegiones(status);
        }

        [HttpPost]
        [ActionName("Guardar")]
        public Region Guardar(Region registro)
        {
            // Unlike the branch Guardar, the region save returns the BMSucursales result directly,
            // with no bool check.
            return BMSucursales.GuardarRegion(registro);
        }

        [HttpGet]
        [ActionName("Cancelar")]
        public Region Cancelar(uint id)
        {
            return BMSucursales.CancelarRegion(id);
        }

        [HttpGet]
        [ActionName("CancelarVarios")]
        public Regiones CancelarVarios(uint[] ids)
        {
            // Same fallback as the branch CancelarVarios: when ids is unbound, the first
            // query-string value is parsed, whatever its key.
            if (ids == null && HttpContext.Current.Request.QueryString.Count > 0)
                ids = HttpContext.Current.Request.QueryString[0].FromStringToUIntArray();
            return BMSucursales.CancelarRegiones(ids);
        }
    }
}
