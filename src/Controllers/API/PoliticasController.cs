using System;
using System.Web.Http;
using System.Net.Http;
using Nyx.DataLibrary;
using Nyx.Models;
using Nyx.Entities;
using System.Net.Http.Headers;
using Telnotra.Security;

namespace Nyx.Controllers.API
{
    /// <summary>
    /// The attribute sits on the class, so every action below goes through the same authorization
    /// check. No action opts out of it on its own.
    /// </summary>
    [TelnotraAuthorizeAPI]
    public class PoliticasController : ApiController
    {
        #region Plazos

        /// <summary>
        /// Método de control para obtener un registro de tipo plazo
        /// </summary>
        /// <param name="id">Identificador del registro</param>
        /// <returns>Objeto del tipo plazo</returns>
        [HttpGet]
        [ActionName("ObtenerPlazo")]
        public Nyx.Entities.Plazo ObtenerPlazo(uint id)
        {
            return BMPoliticas.ObtenerPlazo(id);
        }

        /// <summary>
        /// Método de control para obtener registros de tipo plazo
        /// </summary>
        /// <param name="opciones">Mensaje de tipo plazo modelo</param>
        /// <returns>Entidad de clase Plazos</returns>
        [HttpPost]
        [ActionName("ObtenerPlazos")]
        public Nyx.Entities.Plazos ObtenerPlazos(PlazoModel opciones)
        {
            // opciones comes from the POST body. If the body is missing or cannot be bound,
            // opciones is null and the member access throws before BMPoliticas is reached.
            return BMPoliticas.ObtenerPlazos(opciones.Plazo, opciones.Pagina, opciones.Registros);
        }

        /// <summary>
        /// Guarda el registro de plazos en la base de datos
        /// </summary>
        /// <param name="registro">Objeto Plazo que se va a guardar en la base de datos</param>
        /// <returns>Objeto Plazo guardado, null si ocurrio un error</returns>
        [HttpPost]
        [ActionName("GuardarPlazo")]
        public Nyx.Entities.Plazo GuardarPlazo(Nyx.Entities.Plazo registro)
        {
            // On success the same object that came in is returned. Any values the save wrote into
            // it show in the response only if the entity is a reference type that GuardarPlazo
            // updates. A false result gives null.
            if (BMPoliticas.GuardarPlazo(registro))
                return registro;
            else
                return null;
        }

        /// <summary>
        /// Método de control para cancelar un registro de tipo Plazo
        /// </summary>
        /// <param name="id">Id del registro</param>
        /// <returns>Entidad de tipo plazo</returns>
        [HttpGet]
        [ActionName("CancelarPlazo")]
        public Nyx.Entities.Plazo CancelarPlazo(uint id)
        {
            return BMPoliticas.CancelarPlazo(id);
        }

        /// <summary>
        /// Método de control para cancelar registros de tipo plazo
        /// </summary>
        /// <param name="ids">Arreglo de identificadores del objeto tipo plazo</param>
        /// <returns>Entidad de tipo Plazos</returns>
        [HttpGet]
        [ActionName("CancelarPlazos")]
        public Nyx.Entities.Plazos CancelarPlazos(uint[] ids)
        {
            // uint[] is not bound from the query string by default, and a GET carries no body, so
            // ids normally arrives null here. The fallback takes the first query string value,
            // whatever its key, and parses it with FromStringToUIntArray. When the query string is
            // empty, ids stays null and is passed on as null to BMPoliticas.
            if (ids == null && System.Web.HttpContext.Current.Request.QueryString.Count > 0)
                ids = Telnotra.Helpers.Utilities.FromStringToUIntArray(System.Web.HttpContext.Current.Request.QueryString[0]);
            return BMPoliticas.CancelarPlazos(ids);
        }

        #endregion

        #region Periodos

        /// <summary>
        /// Método de control para obtener un registro de tipo periodo
        /// </summary>
        /// <param name="id">Identificador del registro</param>
        /// <returns>Objeto del tipo periodo</returns>
        [HttpGet]
        [ActionName("ObtenerPeriodo")]
        public Nyx.Entities.Periodo ObtenerPeriodo(uint id)
        {
            return BMPoliticas.ObtenerPeriodo(id);
        }
        /// <summary>
        /// Método de control para obtener registros de tipo periodo
        /// </summary>
        /// <param name="opciones">Mensaje de tipo periodo modelo</param>
        /// <returns>Entidad de clase Periodos</returns>
        [HttpPost]
        [ActionName("ObtenerPeriodos")]
        public Nyx.Entities.Periodos ObtenerPeriodos(PeriodoModel opciones)
        {
            // As with ObtenerPlazos, a request without a usable body leaves opciones null and this
            // line throws.
            return BMPoliticas.ObtenerPeriodos(opciones.Periodo, opciones.Pagina, opciones.Registros);
        }

        /// <summary>
        /// Guarda el registro de Periodo en la base de datos
        /// </summary>
        /// <param name="registro">Objeto Periodo que se va a guardar en la base de datos</param>
        /// <returns>Objeto Periodo guardado, null si ocurrio un error</returns>
        [HttpPost]
        [ActionName("GuardarPeriodo")]
        public Nyx.Entities.Periodo GuardarPeriodo(Nyx.Entities.Periodo registro)
        {
            // Returns the received Periodo on success and null when GuardarPeriodo reports false.
            if (BMPoliticas.GuardarPeriodo(registro))
                return registro;
            else
                return null;
        }

        /// <summary>
        /// Método de control para cancelar un registro de tipo Periodo
        /// </summary>
        /// <param name="id">Id del registro</param>
        /// <returns>Entidad de tipo Periodo</returns>
        [HttpGet]
        [ActionName("CancelarPeriodo")]
        public Nyx.Entities.Periodo CancelarPeriodo(uint id)
        {
            return BMPoliticas.CancelarPeriodo(id);
        }

        /// <summary>
        /// Método de control para cancelar registros de tipo Periodo
        /// </summary>
        /// <param name="ids">Arreglo de identificadores del objeto tipo Periodo</param>
        /// <returns>Entidad de tipo Periodos</returns>
        [HttpGet]
        [ActionName("CancelarPeriodos")]
        public Nyx.Entities.Periodos CancelarPeriodos(uint[] ids)
        {
            // Same fallback as CancelarPlazos: a null ids is filled from the first query string
            // value, regardless of its key name. Only that first value is read. If the ids are
            // sent under a second key, behind another parameter, they are ignored.
            if (ids == null && System.Web.HttpContext.Current.Request.QueryString.Count > 0)
                ids = Telnotra.Helpers.Utilities.FromStringToUIntArray(System.Web.HttpContext.Current.Request.QueryString[0]);
            return BMPoliticas.CancelarPeriodos(ids);
        }
        #endregion

        #region FormaCrédito

        /// <summary>
        /// Método de control para obtener un registro de tipo FormaCredito
        /// </summary>
        /// <param name="id">Identificador del registro</param>
        /// <returns>Objeto del tipo FormaCredito</returns>
        [HttpGet]
        [ActionName("ObtenerFormaCredito")]
        public Nyx.Entities.FormaCredito ObtenerFormaCredito(uint id)
        {
            return BMPoliticas.ObtenerFormaCredito(id);
        }

        /// <summary>
        /// Método de control para obtener registros de tipo FormaCredito
        /// </summary>
        /// <param name="opciones">Mensaje de tipo FormaCredito modelo</param>
        /// <returns>Entidad de clase FormasCredito</returns>
        [HttpPost]
        [ActionName("ObtenerFormasCredito")]
        public Nyx.Entities.FormasCredito ObtenerFormasCredito(FormaCreditoModel opciones)
        {
            // opciones must be present in the body; a null value fails here on opciones.Forma.
            return BMPoliticas.ObtenerFormasCredito(opciones.Forma, opciones.Pagina, opciones.Registros);
        }

        /// <summary>
        /// Guarda el registro de FormaCredito en la base de datos
        /// </summary>
        /// <param name="registro">Objeto FormaCredito que se va a guardar en la base de datos</param>
        /// <returns>Objeto FormaCredito guardado, null si ocurrio un error</returns>
        [HttpPost]
        [ActionName("GuardarFormaCredito")]
        public Nyx.Entities.FormaCredito GuardarFormaCredito(Nyx.Entities.FormaCredito registro)
        {
            // Returns the received FormaCredito on success and null when the save reports false.
            if (BMPoliticas.GuardarFormaCredito(registro))
                return registro;
            else
                return null;
        }

        /// <summary>
        /// Método de control para cancelar un registro de tipo FormaCredito
        /// </summary>
        /// <param name="id">Id del registro</param>
        /// <returns>Entidad de tipo FormaCredito</returns>
        [HttpGet]
        [ActionName("CancelarFormaCredito")]
        public Nyx.Entities.FormaCredito CancelarFormaCredito(uint id)
        {
            return BMPoliticas.CancelarFormaCredito(id);
        }

        /// <summary>
        /// Método de control para cancelar registros de tipo FormaCredito
        /// </summary>
        /// <param name="ids">Arreglo de identificadores del objeto tipo FormasCredito</param>
        /// <returns>Entidad de tipo FormasCredito</returns>
        [HttpGet]
        [ActionName("CancelarFormasCredito")]
        public Nyx.Entities.FormasCredito CancelarFormasCredito(uint[] ids)
        {
            // Same fallback as the other bulk cancels. It uses HttpContext.Current, so it relies
            // on ASP.NET hosting under System.Web, where that property is set for the current
            // request.
            if (ids == null && System.Web.HttpContext.Current.Request.QueryString.Count > 0)
                ids = Telnotra.Helpers.Utilities.FromStringToUIntArray(System.Web.HttpContext.Current.Request.QueryString[0]);
            return BMPoliticas.CancelarFormasCredito(ids);
        }
        #endregion

        #region PoliticaCrédito

        #region Operaciones

        /// <summary>
        /// Método de control para obtener un registro de tipo politica
        /// </summary>
        /// <param name="id">Identificador del registro</param>
        /// <returns>Objeto del tipo politica</returns>
        [HttpGet]
        [ActionName("ObtenerPoliticaCredito")]
        public Nyx.Entities.PoliticaCredito ObtenerPoliticaCredito(uint id)
        {
            return BMPoliticas.ObtenerPoliticaCredito(id);
        }

        /// <summary>
        /// Método de control para obtener un registro de tipo politica
        /// </summary>
        /// <param name="id">Identificador del registro</param>
        /// <returns>Objeto del tipo politica</returns>
        [HttpGet]
        [ActionName("ObtenerInfoPoliticaCredito")]
        public InfoPoliticaModel ObtenerInfoPoliticaCredito(uint id)
        {
            // The policy is read first because its IdPlazo, IdPeriodo and IdFormaCredito drive the
            // three lookups below. When it is not found, null is returned and none of those
            // lookups run.
            Entities.PoliticaCredito politica = BMPoliticas.ObtenerPoliticaCredito(id);
            // Plazo, Periodo and FormaCredito each come from a separate call. The model is built
            // from four independent reads, not one snapshot.
            if (politica != null)
                return new InfoPoliticaModel
                {
                    Politica = politica,
                    Plazo = BMPoliticas.ObtenerPlazo(politica.IdPlazo),
                    Periodo = BMPoliticas.ObtenerPeriodo(politica.IdPeriodo),
                    FormaCredito = BMPoliticas.ObtenerFormaCredito(politica.IdFormaCredito)
                };
            // null means the policy id was not found. Callers must handle it instead of expecting
            // an empty model.
            return null;
        }

        /// <summary>
        /// Método de control para obtener registros de tipo PolíticaCredito
        /// </summary>
        /// <param name="opciones">Mensaje de tipo PolíticaCredito modelo</param>
        /// <returns>Entidad de clase PolíticasCredito</returns>
        [HttpPost]
        [ActionName("ObtenerPoliticasCredito")]
        public Nyx.Entities.PoliticasCredito ObtenerPoliticasCredito(PoliticaCreditoModel opciones)
        {
            // The body must bind to PoliticaCreditoModel. A null opciones throws on
            // opciones.Politica.
            return BMPoliticas.ObtenerPoliticasCredito(opciones.Politica, opciones.Pagina, opciones.Registros);
        }

        /// <summary>
        /// Método de control para obtener registros de tipo PolíticaCredito
        /// </summary>
        /// <param name="idProveedor">Identificador del proveedor</param>
        /// <param name="status">Estatus de las políticas</param>
        /// <returns>Entidad de clase PolíticasCredito</returns>
        [HttpGet]
        [ActionName("ObtenerPoliticasCreditoPorProveedor")]
        public Entities.PoliticasCredito ObtenerPoliticasCreditoPorProveedor(uint idProveedor, Status status)
        {
            // status is bound from the query string, so it must match a Status member name or
            // value for binding to succeed.
            return BMPoliticas.ObtenerPoliticasCreditoPorProveedor(idProveedor,status);
        }

        /// <summary>
        /// Guarda el registro de PoliticaCredito en la base de datos
        /// </summary>
        /// <param name="registro">Objeto PoliticaCredito que se va a guardar en la base de datos</param>
        /// <returns>Objeto PoliticaCredito guardado, null si ocurrio un error</returns>
        [HttpPost]
        [ActionName("GuardarPoliticaCredito")]
        public Nyx.Entities.PoliticaCredito GuardarPoliticaCredito(Nyx.Entities.PoliticaCredito registro)
        {
            // Returns the received PoliticaCredito on success and null when the save reports
            // false.
            if (BMPoliticas.GuardarPoliticaCredito(registro))
                return registro;
            else
                return null;
        }

        /// <summary>
        /// Método de control para cancelar un registro de tipo PoliticaCredito
        /// </summary>
        /// <param name="id">Id del registro</param>
        /// <returns>Entidad de tipo PolíticaCredito</returns>
        [HttpGet]
        [ActionName("CancelarPoliticaCredito")]
        public Nyx.Entities.PoliticaCredito CancelarPoliticaCredito(uint id)
        {
            return BMPoliticas.CancelarPoliticaCredito(id);
        }

        /// <summary>
        /// Método de control para cancelar registros de tipo PoliticaCredito
        /// </summary>
        /// <param name="ids">Arreglo de identificadores del objeto tipo PolíticasCredito</param>
        /// <returns>Entidad de tipo PolíticasCredito</returns>
        [HttpGet]
        [ActionName("CancelarPoliticasCredito")]
        public Nyx.Entities.PoliticasCredito CancelarPoliticasCredito(uint[] ids)
        {
            // Same fallback as the other bulk cancels: the ids come from the first query string
            // value when binding leaves the array null. With no query parameters at all, the call
            // below receives null.
            if (ids == null && System.Web.HttpContext.Current.Request.QueryString.Count > 0)
                ids = Telnotra.Helpers.Utilities.FromStringToUIntArray(System.Web.HttpContext.Current.Request.QueryString[0]);
            return BMPoliticas.CancelarPoliticasCredito(ids);
        }
        #endregion
        #region Sucursal-Proveedor

        /// <summary>
        /// Método de control para obtener el proveedor relacionada con la politica
        /// </summary>
        /// <param name="id">Identificador del registro</param>
        /// <returns>Objeto proveedor</returns>
        [HttpGet]
        [ActionName("ObtenerProveedorPorId")]
        public Entities.Proveedor ObtenerProveedorPorId(uint id)
        {
            return BMPoliticas.ObtenerProveedorPorId(id);
        }

        /// <summary>
        /// Método de control para obtener proveedores de tipo PolíticasProveedor
        /// </summary>
        /// <param name="idPolitica">Identificador de la politica</param>
        /// <returns>Entidad de clase Proveedores</returns>
        [HttpGet]
        [ActionName("ObtenerProveedoresPorPolitica")]
        public Nyx.Entities.Proveedores ObtenerProveedoresPorPolitica(uint idPolitica)
        {
            return BMPoliticas.ObtenerProveedoresPorPolitica(idPolitica);
        }

        /// <summary>
        /// Asocia un registro de Politica con proveedor
        /// </summary>
        /// <param name="idPolitica">Identificador de la politica</param>
        /// <param name="idProveedor">Identificador del proveedor</param>
        /// <returns>Objeto proveedor</returns>
        [HttpGet]
        [ActionName("AsociarPoliticaConProveedor")]
        public Nyx.Entities.Proveedor AsociarPoliticaConProveedor(uint idPolitica, uint idProveedor)
        {
            // The supplier is read from BMCompras only after the link succeeds. The response is
            // the stored supplier, not an echo of the input. A false link result gives null
            // without that read.
            if (BMPoliticas.AsociarPoliticaConProveedor(idPolitica, idProveedor))
                return BMCompras.ObtenerProveedor(idProveedor);
            else
                return null;
        }

        /// <summary>
        /// Método de control para eliminar un proveedor relacionado con la politica
        /// </summary>
        /// <param name="idPolitica">Identificador de la politica</param>
        /// <param name="idProveedor">Identificador del proveedor</param>
        /// <returns>True si no hubo problema, de lo contrario, False</returns>
        [HttpGet]
        [ActionName("BorrarProveedorPorPolitica")]
        public bool BorrarProveedorPorPolitica(uint idPolitica, uint idProveedor)
        {
            return BMPoliticas.BorrarProveedorPorPolitica(idPolitica, idProveedor);
        }

        /// <summary>
        /// Método de control para eliminar un grupo proveedor relacionado con la politica
        /// </summary>
        /// <param name="idPolitica">Identificador de la politica</param>
        /// <returns>True si no hubo problema, de lo contrario, False</returns>
        [HttpGet]
        [ActionName("BorrarProveedoresPorPolitica")]
        public bool BorrarProveedoresPorPolitica(uint idPolitica)
        {
            return BMPoliticas.BorrarProveedoresPorPolitica(idPolitica);
        }

        /// <summary>
        /// Método de control para obtener las sucursales relacionadas con la politica
        /// </summary>
        /// <param name="idPolitica">Identificador de la politica</param>
        /// <returns>Entidad de clase Sucursales</returns>
        [HttpGet]
        [ActionName("ObtenerSucursalesPorPolitica")]
        public Entities.Sucursales ObtenerSucursalesPorPolitica(uint idPolitica)
        {
            return BMPoliticas.ObtenerSucursalesPorPolitica(idPolitica);
        }

        /// <summary>
        /// Asocia un registro de Politica con sucursal
        /// </summary>
        /// <param name="idPolitica">Identificador de la politica</param>
        /// <param name="idSucursal">Identificador de la sucursal</param>
        /// <returns>Objeto sucursal, null si ocurrio un error</returns>
        [HttpGet]
        [ActionName("AsociarPoliticaConSucursal")]
        public Entities.Sucursal AsociarPoliticaConSucursal(uint idPolitica, uint idSucursal)
        {
            // The branch is fetched from BMSucursales only after a successful link. null means the
            // link was not stored.
            if (BMPoliticas.AsociarPoliticaConSucursal(idPolitica, idSucursal))
                return BMSucursales.ObtenerSucursal(idSucursal);
            else
                return null;
        }

        /// <summary>
        /// Método de control para eliminar una sucursal relacionada con la politica
        /// </summary>
        /// <param name="idPolitica">Identificador de la politica</param>
        /// <param name="idSucursal">Identificador de la sucursal</param>
        /// <returns>True si no hubo problema, de lo contrario, False</returns>
        [HttpGet]
        [ActionName("BorrarSucursalPorPolitica")]
        public bool BorrarSucursalPorPolitica(uint idPolitica, uint idSucursal)
        {
            return BMPoliticas.BorrarSucursalPorPolitica(idPolitica, idSucursal);
        }

        /// <summary>
        /// Método de control para eliminar un grupo de sucursales relacionado con la politica
        /// </summary>
        /// <param name="idPolitica">Identificador de la politica</param>
        /// <returns>True si no hubo problema, de lo contrario, False</returns>
        [HttpGet]
        [ActionName("BorrarSucursalesPorPolitica")]
        public bool BorrarSucursalesPorPolitica(uint idPolitica)
        {
            return BMPoliticas.BorrarSucursalesPorPolitica(idPolitica);
        }
        #endregion

        #region Cliente-Politica

        /// <summary>
        /// Método de control para obtener clientes de tipo ClientesPolíticas
        /// </summary>
        /// <param name="idPolitica">Identificador de la politica</param>
        /// <returns>Entidad de clase Clientes</returns>
        [HttpGet]
        [ActionName("ObtenerClientesPorPolitica")]
        public Nyx.Entities.Clientes ObtenerClientesPorPolitica(uint idPolitica)
        {
            return BMPoliticas.ObtenerClientesPorPolitica(idPolitica);
        }

        /// <summary>
        /// Asocia un registro de Politica con cliente
        /// </summary>
        /// <param name="idPolitica">Identificador de la politica</param>
        /// <param name="idCliente">Identificador del cliente</param>
        /// <returns>Entidad cliente</returns>
        [HttpGet]
        [ActionName("AsociarPoliticaConCliente")]
        public Nyx.Entities.Cliente AsociarPoliticaConCliente(uint idPolitica, uint idCliente)
        {
            // The client is read through BMCommon after a successful link. A failed link returns
            // null.
            if (BMPoliticas.AsociarPoliticaConCliente(idPolitica, idCliente))
                return BMCommon.ObtenerCliente(idCliente);
            else
                return null;
        }

        /// <summary>
        /// Método de control para eliminar un cliente relacionado con la politica
        /// </summary>
        /// <param name="idPolitica">Identificador de la politica</param>
        /// <param name="idCliente">Identificador del cliente</param>
        /// <returns>True si no hubo problema, de lo contrario, False</returns>
        [HttpGet]
        [ActionName("BorrarClientePorPolitica")]
        public bool BorrarClientePorPolitica(uint idPolitica, uint idCliente)
        {
            return BMPoliticas.BorrarClientePorPolitica(idPolitica, idCliente);
        }

        /// <summary>
        /// Método de control para eliminar un grupo de clientes relacionado con la politica
        /// </summary>
        /// <param name="idPolitica">Identificador de la politica</param>
        /// <returns>True si no hubo problema, de lo contrario, False</returns>
        [HttpGet]
        [ActionName("BorrarClientesPorPolitica")]
        public bool BorrarClientesPorPolitica(uint idPolitica)
        {
            return BMPoliticas.BorrarClientesPorPolitica(idPolitica);
        }
        #endregion

        #region Empleado-Política

        /// <summary>
        /// Método de control para obtener empleados de tipo EmpleadosPolíticas
        /// </summary>
        /// <param name="idPolitica">Identificador de la politica</param>
        /// <returns>Entidad de clase Empleados</returns>
        [HttpGet]
        [ActionName("ObtenerEmpleadosPorPolitica")]
        public Nyx.Entities.Empleados ObtenerEmpleadosPorPolitica(uint idPolitica)
        {
            return BMPoliticas.ObtenerEmpleadosPorPolitica(idPolitica);
        }

        /// <summary>
        /// Asocia un registro de Politica con empleado
        /// </summary>
        /// <param name="idPolitica">Identificador de la politica</param>
        /// <param name="idEmpleado">Identificador del empleado</param>
        /// <returns>Objeto empleado, null si ocurrio un error</returns>
        [HttpGet]
        [ActionName("AsociarPoliticaConEmpleado")]
        public Nyx.Entities.Empleado AsociarPoliticaConEmpleado(uint idPolitica, uint idEmpleado)
        {
            // The employee comes from BMPersonal once the link is stored. null signals the link
            // failed.
            if (BMPoliticas.AsociarPoliticaConEmpleado(idPolitica, idEmpleado))
                return BMPersonal.ObtenerEmpleado(idEmpleado);
            else
                return null;
        }

        /// <summary>
        /// Método de control para eliminar un empleado relacionado con la politica
        /// </summary>
        /// <param name="idPolitica">Identificador de la politica</param>
        /// <param name="idEmpleado">Identificador del empleado</param>
        /// <returns>True si no hubo problema, de lo contrario, False</returns>
        [HttpGet]
        [ActionName("BorrarEmpleadoPorPolitica")]
        public bool BorrarEmpleadoPorPolitica(uint idPolitica, uint idEmpleado)
        {
            return BMPoliticas.BorrarEmpleadoPorPolitica(idPolitica, idEmpleado);
        }

        /// <summary>
        /// Método de control para eliminar un grupo de empleados relacionado con la politica
        /// </summary>
        /// <param name="idPolitica">Identificador de la politica</param>
        /// <returns>True si no hubo problema, de lo contrario, False</returns>
        [HttpGet]
        [ActionName("BorrarEmpleadosPorPolitica")]
        public bool BorrarEmpleadosPorPolitica(uint idPolitica)
        {
            return BMPoliticas.BorrarEmpleadosPorPolitica(idPolitica);
        }
        #endregion

        #region Artículo-Politica

        /// <summary>
        /// Método de control para obtener articulos de tipo ArticulosPolíticas
        /// </summary>
        /// <param name="idPolitica">Identificador de la politica</param>
        /// <returns>Entidad de clase Clasificaciones</returns>
        [HttpGet]
        [ActionName("ObtenerArticulosPorPolitica")]
        public Nyx.Entities.Clasificaciones ObtenerArticulosPorPolitica(uint idPolitica)
        {
            return BMPoliticas.ObtenerArticulosPorPolitica(idPolitica);
        }

        /// <summary>
        /// Método de control para obtener informacion de articulos de tipo ArticulosClasificacion
        /// </summary>
        /// <param name="idPolitica">Entero con el identificador de la politica</param>
        /// <returns>Entidad de clase articulosModel</returns>
        [HttpGet]
        [ActionName("ObtenerInfoArticulosPorPolitica")]
        public ArticuloClasificacionModel ObtenerInfoArticulosPorPolitica(uint idPolitica)
        {
            Entities.Clasificaciones clasificaciones = BMPoliticas.ObtenerArticulosPorPolitica(idPolitica);
            Entities.Articulos articulos = new Entities.Articulos();
            if (clasificaciones != null && clasificaciones.Count > 0)
            {             
                // Each article is fetched with its own ObtenerArticulo call. A policy with n
                // linked articles costs n extra lookups after the classification query.
                foreach(Entities.Clasificacion clasificacion in clasificaciones)
                {
                    // Classifications with IdArticulo 0 are skipped, so Articulos can be shorter
                    // than Clasificaciones. Their positions do not line up, so callers must match
                    // the two by IdArticulo, not by index. A classification pointing to an article
                    // already added adds that article again.
                    if(clasificacion.IdArticulo != 0)
                        articulos.Add(BMArticulos.ObtenerArticulo( clasificacion.IdArticulo));
                }
            }

            // A model is returned even when no classifications exist or the lookup gave null. In
            // that case Articulos is an empty collection and Clasificaciones carries whatever the
            // lookup returned, possibly null.
            return new ArticuloClasificacionModel
            {
                    Clasificaciones  = clasificaciones,
                    Articulos = articulos
            };
        }

        /// <summary>
        /// Guarda el registro de Politica en la base de datos
        /// </summary>
        /// <param name="registro">Objeto ArticuloPolitica que se va a guardar en la base de datos</param>
        /// <returns>True si se guarda correctamente, False si ocurrio un error</returns>
        [HttpPost]
        [ActionName("AsociarPoliticaConArticulo")]
        public bool AsociarPoliticaConArticulo(Entities.Clasificacion registro)
        {
            // The bool from BMPoliticas is returned as is. Unlike the batch version, no articles
            // are loaded.
            return BMPoliticas.AsociarPoliticaConArticulo(registro);
        }
        
        /// <summary>
        /// Guarda la información de multiples articulos de clase Clasificacion en la base de datos
        /// </summary>
        /// <param name="registros">Objeto Clasificaciones que se va a guardar en la base de datos</param>
        /// <returns>Modelo con clasificaciones y articulos, null si ocurrio un error</returns>
        [HttpPost]
        [ActionName("AsociarPoliticaConArticulos")]
        public ArticuloClasificacionModel AsociarPoliticaConArticulos(Entities.Clasificaciones registros)
        {
            // On a false result the method returns null, and the client gets no model to tell
            // which registro was rejected.
            if (BMPoliticas.AsociarPoliticaConArticulos(registros))
            {
                Entities.Articulos articulos = new Entities.Articulos();
                // The articles are rebuilt from the request's registros, not read back from
                // storage. They reflect what the client sent, with the same skip of IdArticulo 0
                // and the same lack of index alignment as ObtenerInfoArticulosPorPolitica.
                foreach (Entities.Clasificacion clasificacion in registros)
                {
                    if (clasificacion.IdArticulo != 0)
                        articulos.Add(BMArticulos.ObtenerArticulo(clasificacion.IdArticulo));
                }

                return new ArticuloClasificacionModel
                {
                    Clasificaciones = registros,
                    Articulos = articulos
                };
            }else
                return null;
        }

        /// <summary>
        /// Método de control para eliminar un articulo relacionado con la politica
        /// </summary>
        /// <param name="idClasificacion">Identificador de la clasificacion</param>
        /// <returns>True si no hubo problema, de lo contrario, False</returns>
        [HttpGet]
        [ActionName("BorrarArticuloPorPolitica")]
        public bool BorrarArticuloPorPolitica(uint idClasificacion)
        {
            // The link is removed by the classification id, not by policy and article. The client
            // needs the IdClasificacion from ObtenerArticulosPorPolitica.
            return BMPoliticas.BorrarArticuloPorPolitica(idClasificacion);
        }

        /// <summary>
        /// Método de control para eliminar un grupo de articulos relacionados con la politica
        /// </summary>
        /// <param name="idPolitica">Identificador de la politica</param>
        /// <returns>True si no hubo problema, de lo contrario, False</returns>
        [HttpGet]
        [ActionName("BorrarArticulosPorPolitica")]
        public bool BorrarArticulosPorPolitica(uint idPolitica)
        {
            return BMPoliticas.BorrarArticulosPorPolitica(idPolitica);
        }
        #endregion

        #region Monedero-Politica

        /// <summary>
        /// Método de control para obtener monedero de tipo MonederosPolíticas
        /// </summary>
        /// <param name="idPolitica">Identificador de la politica</param>
        /// <returns>Entidad de clase Tabuladores</returns>
        [HttpGet]
        [ActionName("ObtenerMonederosPorPolitica")]
        public Nyx.Entities.Tabuladores ObtenerTabuladoresPorPolitica(uint idPolitica)
        {
            // The route name is ObtenerMonederosPorPolitica, set by ActionName, while the method
            // is ObtenerTabuladoresPorPolitica. Renaming the method does not change the URL, but
            // editing ActionName does.
            return BMPoliticas.ObtenerMonederosPorPolitica(idPolitica);
        }

        /// <summary>
        /// Guarda el registro de Politica en la base de datos
        /// </summary>
        /// <param name="registro">Objeto Monedero que se va a guardar en la base de datos</param>
        /// <returns>Objeto guardado, null si ocurrio un error</returns>
        [HttpPost]
        [ActionName("AsociarPoliticaConMonedero")]
        public Entities.Tabulador AsociarPoliticaConMonedero(Entities.Tabulador registro)
        {
            // The same Tabulador the caller sent is echoed back on success, so the response holds
            // no fields beyond what the request carried.
            return BMPoliticas.AsociarPoliticaConMonedero(registro) ? registro : null;
        }

        /// <summary>
        /// Método de control para eliminar un monedero relacionado con la politica
        /// </summary>
        /// <param name="idPolitica">Identificador de la politica</param>
        /// <param name="liminteInferior">Limite inferior del monedero</param>
        /// <returns>True si no hubo problema, de lo contrario, False</returns>
        [HttpGet]
        [ActionName("BorrarMonederoPorPolitica")]
        public bool BorrarMonederoPorPolitica(uint idPolitica, decimal liminteInferior)
        {
            // A tier is picked out by the policy id together with its lower limit; no tier id is
            // used. The decimal sent must match the stored limit for the intended tier.
            return BMPoliticas.BorrarMonederoPorPolitica(idPolitica, liminteInferior);
        }

        /// <summary>
        /// Método de control para eliminar un grupo de monederos relacionados con la politica
        /// </summary>
        /// <param name="idPolitica">Identificador de la politica</param>
        /// <returns>True si no hubo problema, de lo contrario, False</returns>
        [HttpGet]
        [ActionName("BorrarMonederosPorPolitica")]
        public bool BorrarMonederosPorPolitica(uint idPolitica)
        {
            return BMPoliticas.BorrarMonederosPorPolitica(idPolitica);
        }
        #endregion

        #region Promocion-Politica
        /// <summary>
        /// Método de control para obtener promocion de tipo PromocionesPolíticas
        /// </summary>
        /// <param name="idPolitica">Identificador de la politica</param>
        /// <returns>Entidad de clase Promociones</returns>
        [HttpGet]
        [ActionName("ObtenerPromocionesPorPolitica")]
        public Promociones ObtenerPromocionesPorPolitica(uint idPolitica)
        {
            return BMPoliticas.ObtenerPromocionesPorPolitica(idPolitica);
        }

        /// <summary>
        /// Guarda el registro de Politica en la base de datos
        /// </summary>
        /// <param name="registro">Objeto Promocion que se va a guardar en la base de datos</param>
        /// <returns>Objeto guardado, null si ocurrio un error</returns>
        [HttpPost]
        [ActionName("AsociarPoliticaConPromocion")]
        public Promocion AsociarPoliticaConPromocion(Promocion registro)
        {
            // On success the incoming Promocion is returned unchanged. On failure the response is
            // null.
            return BMPoliticas.AsociarPoliticaConPromocion(registro) ? registro : null;
        }

        /// <summary>
        /// Método de control para cancelar un promocion relacionado con la politica
        /// </summary>
        /// <param name="idPromocion">Identificador de la promocion</param>
        /// <returns>True si no hubo problema, de lo contrario, False</returns>
        [HttpGet]
        [ActionName("CancelarPromocionPorId")]
        public bool CancelarPromocionPorId(uint idPromocion)
        {
            return BMPoliticas.CancelarPromocionPorId(idPromocion);
        }

        /// <summary>
        /// Método de control para cancelar un grupo de promociones relacionados con la politica
        /// </summary>
        /// <param name="ids">Arreglo con identificador de la promoción</param>
        /// <returns>Arreglo de Promociones</returns>
        [HttpGet]
        [ActionName("CancelarPromociones")]
        public Promociones CancelarPromociones(uint[] ids)
        {
            // Same query string fallback as the other bulk cancels. Because only the first value
            // is read, clients should send the ids as the sole or first query parameter.
            if (ids == null && System.Web.HttpContext.Current.Request.QueryString.Count > 0)
                ids = Telnotra.Helpers.Utilities.FromStringToUIntArray(System.Web.HttpContext.Current.Request.QueryString[0]);
            return BMPoliticas.CancelarPromociones(ids);
        }
        /// <summary>
        /// Método de control para cancelar un grupo de promociones relacionados con la politica
        /// </summary>
        /// <param name="idPolitica">Identificador de la politica</param>
        /// <returns>True si no hubo problema, de lo contrario, False</returns>
        [HttpGet]
        [ActionName("CancelarPromocionesPorPolitica")]
        public bool CancelarPromocionesPorPolitica(uint idPolitica)
        {
            return BMPoliticas.CancelarPromocionesPorPolitica(idPolitica);
        }

        /// <summary>
        /// Método de control para activar un promocion relacionado con la politica
        /// </summary>
        /// <param name="idPromocion">Identificador de la promocion</param>
        /// <returns>True si no hubo problema, de lo contrario, False</returns>
        [HttpGet]
        [ActionName("ActivarPromocionPorId")]
        public bool ActivarPromocionPorId(uint idPromocion)
        {
            return BMPoliticas.ActivarPromocionPorId(idPromocion);
        }

        /// <summary>
        /// Método de control para activar varias promociones relacionados con la politica
        /// </summary>
        /// <param name="ids">Arreglo de identificador de la promoción</param>
        /// <returns>Arreglo de Promociones</returns>
        [HttpGet]
        [ActionName("ActivarPromociones")]
        public Promociones ActivarPromociones(uint[] ids)
        {
            // Same query string fallback as CancelarPromociones. It reads the first query string
            // value only when binding left ids null.
            if (ids == null && System.Web.HttpContext.Current.Request.QueryString.Count > 0)
                ids = Telnotra.Helpers.Utilities.FromStringToUIntArray(System.Web.HttpContext.Current.Request.QueryString[0]);
            return BMPoliticas.ActivarPromociones(ids);
        }

        /// <summary>
        /// Método de control para activar un grupo de promociones relacionados con la politica
        /// </summary>
        /// <param name="idPolitica">Identificador de la politica</param>
        /// <returns>True si no hubo problema, de lo contrario, False</returns>
        [HttpGet]
        [ActionName("ActivarPromocionesPorPolitica")]
        public bool ActivarPromocionesPorPolitica(uint idPolitica)
        {
            return BMPoliticas.ActivarPromocionesPorPolitica(idPolitica);
        }
        #endregion

        #region Clasificaciones
        /// <summary>
        /// Método de control para obtener informacion de clasificaciones para formas de credito y politicas
        /// </summary>
        /// <returns>Modelo de InfoClasificacionesPoliticasModel</returns>
        [HttpPost]
        [ActionName("ObtenerInfoClasificaciones")]
        public InfoClasificacionesPoliticasModel ObtenerInfoClasificaciones()
        {
            // This POST needs no body: every filter is fixed here. Both lookups are limited to the
            // Clasificador type with Status.Activo, and the remaining arguments are passed as the
            // literal values shown. Changing any of them changes which forms and policies the
            // screen offers.
            return new InfoClasificacionesPoliticasModel
            {
                Formas = BMPoliticas.ObtenerFormasCredito("0", Entities.TipoFormaCredito.Clasificador, Entities.Logical.None,
                                                           Entities.Logical.None, Entities.Logical.None, 
                                                           Entities.Status.Activo),
                Politicas =  BMPoliticas.ObtenerPoliticasCredito(0, 0, 0, 0, 
                                                                 Entities.TipoPolitica.Clasificador, "0", DateTime.MinValue, 
                                                                 DateTime.MinValue, Entities.Status.Activo)
            };
        }
        #endregion

        #endregion
    }
}
