using System.Web.Http;
using System.Net.Http;
using Nyx.Entities;
using Nyx.Models;
using Nyx.DataLibrary;
using Telnotra.MVC;
using Telnotra.Security;
using System.Net.Http.Headers;
using Telnotra.Configuration;
using System.Web;

namespace Nyx.Controllers.API
{
    [TelnotraAuthorizeAPI]
    public class ProveedoresController : ApiController
    {
        #region Proveedor
        /// <summary>
        /// Método de control para obtener un registro de tipo proveedor
        /// </summary>
        /// <param name="id">Identificador del registro</param>
        /// <returns>Objeto del tipo proveedor</returns>
        [HttpGet]
        [ActionName("Obtener")]
        public Nyx.Entities.Proveedor Obtener(uint id)
        {
            return BMCompras.ObtenerProveedor(id);
        }

        /// <summary>
        /// Método de control para obtener registros de tipo proveedor
        /// </summary>
        /// <param name="opciones">Mensaje de tipo proveedor modelo</param>
        /// <returns>Entidad de clase proveedors</returns>
        [HttpPost]
        [ActionName("ObtenerProveedores")]
        public Nyx.Entities.Proveedores ObtenerProveedores(ProveedorModel opciones)
        {
            // A missing or unbindable body leaves opciones null, and this access throws before
            // BMCompras is reached.
            return BMCompras.ObtenerProveedores(opciones.Proveedor, opciones.Pagina, opciones.Registros);
        }

        /// <summary>
        /// Same body contract as ObtenerProveedores: opciones must bind from the POST body, or the
        /// member access throws. Results come from BMCompras.ObtenerProveedoresactivos instead.
        /// </summary>
        [HttpPost]
        [ActionName("ObtenerProveedoresactivos")]
        public Nyx.Entities.Proveedores ObtenerProveedoresactivos(ProveedorModel opciones)
        {
            return BMCompras.ObtenerProveedoresactivos(opciones.Proveedor, opciones.Pagina, opciones.Registros);
        }
        /// <summary>
        /// Guardar o actualizar registro de tipo Proveedor
        /// </summary>
        /// <param name="registro">Datos de entidad Proveedor</param>
        /// <returns>Objeto registrado en base de datos</returns>
        [HttpPost]
        [ActionName("Guardar")]
        public Nyx.Entities.Proveedor Guardar(Nyx.Entities.Proveedor registro)
        {
            // The entity is passed by ref, so GuardarProveedor may change or replace the instance.
            // The object returned is whatever registro holds after the call, not necessarily the
            // one received. A false result returns null instead.
            if (BMCompras.GuardarProveedor(ref registro))
                return registro;
            else
                return null;
        }

        /// <summary>
        /// Método de control para cancelar un registro de tipo Proveedor
        /// </summary>
        /// <param name="id">Id del registro</param>
        /// <returns>Entidad de tipo Proveedor</returns>
        [HttpGet]
        [ActionName("Cancelar")]
        public Nyx.Entities.Proveedor Cancelar(uint id)
        {
            return BMCompras.CancelarProveedor(id);
        }

        /// <summary>
        /// Método de control para cancelar registros de tipo Proveedor
        /// </summary>
        /// <param name="ids">Arreglo de identificadores del objeto tipo Proveedor</param>
        /// <returns>Entidad de tipo Proveedores</returns>
        [HttpGet]
        [ActionName("CancelarVarios")]
        public Nyx.Entities.Proveedores CancelarVarios(uint[] ids)
        {
            // uint[] is not bound from a GET query string by default, so ids is taken from the
            // first query string value, whatever its key. With an empty query string, null is
            // passed on to BMCompras.
            if (ids == null && System.Web.HttpContext.Current.Request.QueryString.Count > 0)
                ids = Telnotra.Helpers.Utilities.FromStringToUIntArray(System.Web.HttpContext.Current.Request.QueryString[0]);
            return BMCompras.CancelarProveedores(ids);
        }


        #endregion
    }
}
