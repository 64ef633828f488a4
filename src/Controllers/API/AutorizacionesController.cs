/*
 * Exposes authorization records over HTTP GET. Each action passes its query values unchanged to
 * BMAutorizaciones and returns that result, so the controller adds no logic of its own.
 */
using Nyx.DataLibrary;
using Nyx.Entities;
using System.Web.Http;
using Telnotra.Security;

namespace Nyx.Controllers.API
{
    /// <summary>
    /// The attribute sits on the class, so it covers every action below.
    /// </summary>
    [TelnotraAuthorizeAPI]
    public class AutorizacionesController : ApiController
    {
        [HttpGet]
        [ActionName("ObtenerDescripcionTipos")]
        public DescripcionesTipoAutorizacion ObtenerDescripcionTipos() => BMAutorizaciones.ObtenerDescripcionTipos();

        [HttpGet]
        [ActionName("Obtener")]
        public Autorizacion Obtener(uint id) => BMAutorizaciones.Obtener(id);
        
        /// <summary>
        /// This action calls an overload of BMAutorizaciones.Obtener, selected by the status and
        /// paging arguments.
        /// </summary>
        [HttpGet]
        [ActionName("ObtenerPorStatus")]
        public Autorizaciones ObtenerPorStatus(StatusAutorizacion status, uint pagina, uint registros) => BMAutorizaciones.Obtener(status, pagina, registros);

        [HttpGet]
        [ActionName("ObtenerPorVenta")]
        public Autorizaciones ObtenerPorVenta(uint idVenta) => BMAutorizaciones.ObtenerPorVenta(idVenta);
        
        [HttpGet]
        [ActionName("Autorizar")]
        public bool Autorizar(uint id) =>  BMAutorizaciones.Autorizar(id);

        /// <summary>
        /// This action returns a collection, while the single-item Autorizar returns only a bool.
        /// </summary>
        [HttpGet]
        [ActionName("AutorizarTodos")]
        public Autorizaciones AutorizarTodos (uint idVenta) => BMAutorizaciones.AutorizarTodos(idVenta);
    }
}
