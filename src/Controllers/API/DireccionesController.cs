/*
 * Serves the country, state, city and colonia catalogs as Web API actions, most of which hand
 * their arguments to a static BMCommon method and return the result as it is. Saves are POSTs of a
 * whole record, while lookups and cancellations are GETs. Bulk cancels recover an unbound id array
 * from the first query-string value. One action combines three catalog lookups into a single
 * model, and the city-with-branch lookup goes to BMSucursales.
 */
using Nyx.DataLibrary;
using Nyx.Entities;
using Nyx.Models;
using System.Web;
using System.Web.Http;
using Telnotra.Helpers;
using Telnotra.Security;

namespace Nyx.Controllers.API
{
    /// <summary>
    /// Every action requires the TelnotraAuthorizeAPI check. Routing is by ActionName, so
    /// overloaded C# methods stay reachable under distinct action names.
    /// </summary>
    [TelnotraAuthorizeAPI]
    public class DireccionesController : ApiController
    {
        [HttpGet]
        [ActionName("ObtenerPais")]
        public Pais ObtenerPais(uint id)
        {
            return BMCommon.ObtenerPais(id);
        }

        [HttpGet]
        [ActionName("ObtenerPaises")]
        public Paises ObtenerPaises(Status status)
        {
            return BMCommon.ObtenerPaises(status);
        }

        [HttpPost]
        [ActionName("GuardarPais")]
        public Pais GuardarPais(Pais registro)
        {
            return BMCommon.GuardarPais(registro);
        }

        [HttpGet]
        [ActionName("CancelarPais")]
        public Pais CancelarPais(uint id)
        {
            return BMCommon.CancelarPais(id);
        }

        [HttpGet]
        [ActionName("CancelarPaises")]
        public Paises CancelarPaises(uint[] ids)
        {
            // When ids does not bind, the first query-string value, whatever its key, is parsed
            // with FromStringToUIntArray. With no query string, a null ids reaches CancelarPaises.
            if (ids == null && HttpContext.Current.Request.QueryString.Count > 0)
                ids = HttpContext.Current.Request.QueryString[0].FromStringToUIntArray();

            return BMCommon.CancelarPaises(ids);
        }

        [HttpGet]
        [ActionName("ObtenerEstado")]
        public Estado ObtenerEstado(uint id)
        {
            return BMCommon.ObtenerEstado(id);
        }

        /// <summary>
        /// This overload takes idPais and calls BMCommon.ObtenerEstadosPorPais. The
        /// ObtenerEstadosPorStatus action takes only a status and calls BMCommon.ObtenerEstados.
        /// </summary>
        [HttpGet]
        [ActionName("ObtenerEstados")]
        public Estados ObtenerEstados(uint idPais, Status status)
        {
            return BMCommon.ObtenerEstadosPorPais(idPais, status);
        }

        [HttpGet]
        [ActionName("ObtenerEstadosPorStatus")]
        public Estados ObtenerEstados(Status status)
        {
            return BMCommon.ObtenerEstados(status);
        }

        [HttpPost]
        [ActionName("GuardarEstado")]
        public Estado GuardarEstado(Estado registro)
        {
            return BMCommon.GuardarEstado(registro);
        }

        /// <summary>
        /// The C# method is named Cancelar, but it is exposed under the CancelarEstado action name.
        /// </summary>
        [HttpGet]
        [ActionName("CancelarEstado")]
        public Estado Cancelar(uint id)
        {
            return BMCommon.CancelarEstado(id);
        }

        [HttpGet]
        [ActionName("CancelarEstados")]
        public Estados CancelarEstados(uint[] ids)
        {
            // Same query-string fallback as CancelarPaises.
            if (ids == null && HttpContext.Current.Request.QueryString.Count > 0)
                ids = HttpContext.Current.Request.QueryString[0].FromStringToUIntArray();

            return BMCommon.CancelarEstados(ids);
        }


        [HttpGet]
        [ActionName("ObtenerCiudad")]
        public Ciudad ObtenerCiudad(uint id)
        {
            return BMCommon.ObtenerCiudad(id);
        }

        [HttpGet]
        [ActionName("ObtenerCiudadesPorStatus")]
        public Ciudades ObtenerCiudades(Status status)
        {
            return BMCommon.ObtenerCiudades(status);
        }

        /// <summary>
        /// Both idPais and idEstado are forwarded to ObtenerCiudadesPorPais along with the status.
        /// </summary>
        [HttpGet]
        [ActionName("ObtenerCiudades")]
        public Ciudades ObtenerCiudades(uint idPais, uint idEstado, Status status)
        {
            return BMCommon.ObtenerCiudadesPorPais(idPais, idEstado, status);
        }

        /// <summary>
        /// Colonias come back as a Localidades collection, looked up by country id and city id.
        /// </summary>
        [HttpGet]
        [ActionName("ObtenerColonias")]
        public Localidades ObtenerColonias(uint idPais, uint idciudad, Status status)
        {
            return BMCommon.ObtenerColoniasPorciudad(idPais, idciudad, status);
        }

        [HttpGet]
        [ActionName("ObtenerCiudadesPorEstado")]
        public Ciudades ObtenerCiudadesPorEstado(uint idEstado, Status status)
        {
            return BMCommon.ObtenerCiudadesPorEstado(idEstado, status);
        }

        [HttpGet]
        [ActionName("ObtenerInfoCiudades")]
        public InfoCiudadesModel ObtenerInfoCiudades(Status status)
        {
            // Runs three separate BMCommon lookups with the same status and returns them together,
            // so one request fills the cities, states and countries. The three lists are not
            // filtered against each other here.
            return new InfoCiudadesModel()
            {
                   Ciudades = BMCommon.ObtenerCiudades(status),
                   Estados = BMCommon.ObtenerEstados(status),
                   Paises = BMCommon.ObtenerPaises(status)
            };
        }
        [HttpGet]
        [ActionName("ObtenerCiudadesConSucursal")]
        public Ciudades ObtenerCiudadesConSucursal(uint idEstado, Status status)
        {
            // Goes through BMSucursales rather than BMCommon, passing the state id and the status.
            return BMSucursales.ObtenerCiudadesConSucursal(idEstado, status);
        }

        [HttpPost]
        [ActionName("GuardarCiudad")]
        public Ciudad GuardarCiudad(Ciudad registro)
        {
            return BMCommon.GuardarCiudad(registro);
        }

        [HttpGet]
        [ActionName("CancelarCiudad")]
        public Ciudad CancelarCiudad(uint id)
        {
            return BMCommon.CancelarCiudad(id);
        }

        [HttpGet]
        [ActionName("CancelarCiudades")]
        public Ciudades CancelarCiudades(uint[] ids)
        {
            // Same fallback as the other bulk cancels: an unbound ids array is replaced by the
            // parsed first query-string value.
            if (ids == null && HttpContext.Current.Request.QueryString.Count > 0)
                ids = HttpContext.Current.Request.QueryString[0].FromStringToUIntArray();

            return BMCommon.CancelarCiudades(ids);
        }
    }
}
