#region Information
/*
***************************************************************************
* Controlador para los métodos API Rest de la entidad Descuentos          *
***************************************************************************
*/
#endregion
#region Using
using System.Security.Cryptography;
using System.Web;
using System.Web.Http;

using Nyx.Entities;
using Nyx.DataLibrary;
using Nyx.Models;
using Nyx.Helpers;
using Telnotra.Security;
#endregion
#region File
namespace Nyx.Controllers.API
{
    /// <summary>
    /// Exposes discount records over Web API and hands each action to BMVentas; the actions cover
    /// the discount itself, its branch links, article classifications and credit-policy links. Most
    /// actions return the BMVentas result unchanged. The two Info actions and the two bulk Asociar
    /// actions also fetch each linked article or credit policy by id through BMArticulos or
    /// BMPoliticas and return it next to the link records. Every action is routed by its
    /// ActionName, the controller holds no fields, and the TelnotraAuthorizeAPI attribute on the
    /// class applies to all of them.
    /// </summary>
    [TelnotraAuthorizeAPI]
    public class DescuentosController : ApiController
    {
        #region Métodos
        [HttpGet]
        [ActionName("ObtenerDescuento")]
        public Descuento ObtenerDescuento(uint id)
        {
            // Whatever BMVentas returns for the id is serialized as the response without change.
            return BMVentas.ObtenerDescuento(id);
        }

        [HttpPost]
        [ActionName("ObtenerDescuentos")]
        public Descuentos ObtenerDescuentos(DescuentoModel opciones)
        {
            // The posted model must carry a non-null Descuento, since its IdPrecio, Descripcion,
            // Tipo, Modalidad and Status are read directly as filters.
            Descuento item = opciones.Descuento;
            // Argument order matters: the four date bounds go as FechaInicioInicial,
            // FechaInicioFinal, FechaFinalInicial, FechaFinalFinal, between Modalidad-related
            // fields and paging, with Pagina and Registros last.
            return BMVentas.ObtenerDescuentos(item.IdPrecio, item.Descripcion, opciones.FechaInicioInicial, opciones.FechaInicioFinal, opciones.FechaFinalInicial, opciones.FechaFinalFinal, item.Tipo, item.Modalidad, item.Status, opciones.Pagina, opciones.Registros);
        }

        [HttpGet]
        [ActionName("ObtenerDescuentosActivos")]
        public Descuentos ObtenerDescuentosActivos(uint pagina, uint registros)
        {
           // Paging is left to BMVentas; pagina and registros reach it as bound, with no bounds
           // check here.
           return BMVentas.ObtenerDescuentosActivos(pagina, registros);
        }

        [HttpGet]
        [ActionName("ObtenerDescuentosActivosPorSucursal")]
        public Descuentos ObtenerDescuentosActivosPorSucursal(uint idSucursal, uint pagina, uint registros)
        {
            // Same paging pass-through, narrowed to one branch id.
            return BMVentas.ObtenerDescuentosActivosPorSucursal(idSucursal, pagina, registros);
        }

        [HttpGet]
        [ActionName("ObtenerDescuentosActivosPorPolitica")]
        public Descuentos ObtenerDescuentosActivosPorPolitica(uint idPolitica, uint pagina, uint registros)
        {
            return BMVentas.ObtenerDescuentosActivosPorPolitica(idPolitica, pagina, registros);
        }

        [HttpGet]
        [ActionName("ObtenerDescuentosActivosPorArticulo")]
        public Descuentos ObtenerDescuentosActivosPorArticulo(uint idPolitica, uint idSucursal, uint idArticulo, uint pagina, uint registros)
        {
            // Narrowest active-discount query: the policy, branch and article ids are all sent
            // together with paging.
            return BMVentas.ObtenerDescuentosActivosPorArticulo(idPolitica, idSucursal, idArticulo, pagina, registros);
        }

        [HttpPost]
        [ActionName("GuardarDescuento")]
        public Descuento GuardarDescuento(Descuento registro)
        {
            // BMVentas reports success as a bool; on true the posted object is echoed back in
            // whatever state it has after the call, on false the response body is null.
            if (BMVentas.GuardarDescuento(registro))
                return registro;
            return null;
        }

        [HttpGet]
        [ActionName("ProcesarDescuento")]
        public Descuento ProcesarDescuento(uint IdDescuento)
        {
            // Returns the discount object BMVentas produces for the given id.
            return BMVentas.ProcesarDescuento(IdDescuento);
        }

        [HttpGet]
        [ActionName("CancelarDescuento")]
        public Descuento CancelarDescuento(uint id)
        {
            return BMVentas.CancelarDescuento(id);
        }

        [HttpPost]
        [ActionName("CancelarDescuentos")]
        public Descuentos CancelarDescuentos(uint[] ids)
        {
            // Web API reads the uint array from the POST body, as it does for array parameters
            // without FromUri.
            return BMVentas.CancelarDescuentos(ids);
        }
        #endregion

        #region Sucursal
        [HttpGet]
        [ActionName("ObtenerSucursalesPorDescuento")]
        public Sucursales ObtenerSucursalesPorDescuento(uint idDescuento)
        {
            return BMVentas.ObtenerSucursalesPorDescuento(idDescuento);
        }

        [HttpGet]
        [ActionName("AsociarDescuentoConSucursal")]
        public bool AsociarDescuentoConSucursal(uint idDescuento, uint idSucursal)
        {
            // Link and unlink actions pass the BMVentas boolean straight to the caller.
            return BMVentas.AsociarDescuentoConSucursal(idDescuento, idSucursal);
        }

        [HttpGet]
        [ActionName("BorrarSucursalPorDescuento")]
        public bool BorrarSucursalPorDescuento(uint idDescuento, uint idSucursal)
        {
            // Unlinks one branch identified by the discount and branch id pair.
            return BMVentas.BorrarSucursalPorDescuento(idDescuento, idSucursal);
        }

        [HttpGet]
        [ActionName("BorrarSucursalesPorDescuento")]
        public bool BorrarSucursalesPorDescuento(uint idDescuento)
        {
            // The branch unlink keyed only by discount id.
            return BMVentas.BorrarSucursalesPorDescuento(idDescuento);
        }
        #endregion

        #region Artículo
        [HttpGet]
        [ActionName("ObtenerArticulosPorDescuento")]
        public Clasificaciones ObtenerArticulosPorDescuento(uint idDescuento)
        {
            return BMVentas.ObtenerArticulosPorDescuento(idDescuento);
        }

        [HttpGet]
        [ActionName("ObtenerInfoArticulosPorDescuento")]
        public ArticuloClasificacionModel ObtenerInfoArticulosPorDescuento(uint idDescuento)
        {
            // Builds a combined view from the classification rows and the article for each row
            // with a non-zero IdArticulo. Rows with 0 stay in Clasificaciones but add no article,
            // so the two lists can differ in length. For example, rows with IdArticulo 5, 0 and 9
            // give three classifications and two article lookups.
            Clasificaciones registros = BMVentas.ObtenerArticulosPorDescuento(idDescuento);
            Articulos articulos = new Articulos();
            // A null or empty result skips the lookups and returns an empty Articulos beside the
            // null or empty Clasificaciones.
            if (registros != null && registros.Count > 0)
            {
                foreach (Clasificacion item in registros)
                {
                    if(item.IdArticulo != 0)
                        articulos.Add(DataLibrary.BMArticulos.ObtenerArticulo(item.IdArticulo));
                }
            }
            return new ArticuloClasificacionModel {Clasificaciones = registros, Articulos = articulos };
        }

        [HttpPost]
        [ActionName("AsociarDescuentoConArticulo")]
        public void AsociarDescuentoConArticulo(Clasificacion registro)
        {
            // With a void return, Web API answers 204 No Content when the call completes.
            BMVentas.AsociarDescuentoConArticulo(registro);
        }

        [HttpPost]
        [ActionName("AsociarDescuentoConArticulos")]
        public ArticuloClasificacionModel AsociarDescuentoConArticulos(Clasificaciones registros)
        {
            // The article lookups run only after the bulk association reports success; otherwise
            // the response is null.
            if (BMVentas.AsociarDescuentoConArticulos(registros))
            {
                Articulos articulos = new Articulos();
                foreach (Clasificacion item in registros)
                {
                    if (item.IdArticulo != 0)
                        articulos.Add(DataLibrary.BMArticulos.ObtenerArticulo(item.IdArticulo));
                }
                // Clasificaciones here is the posted collection itself.
                return new ArticuloClasificacionModel { Clasificaciones = registros, Articulos = articulos };
            }
            return null;
        }

        [HttpGet]
        [ActionName("BorrarArticuloPorDescuento")]
        public bool BorrarArticuloPorDescuento(uint idClasificacion)
        {
            // This removes a link by the classification row id, not by discount and article ids as
            // the branch unlink does.
            return BMVentas.BorrarArticuloPorDescuento(idClasificacion);
        }

        [HttpGet]
        [ActionName("BorrarArticulosPorDescuento")]
        public bool BorrarArticulosPorDescuento(uint idDescuento)
        {
            // Article unlink keyed only by discount id.
            return BMVentas.BorrarArticulosPorDescuento(idDescuento);
        }
        #endregion

        #region Política
        [HttpGet]
        [ActionName("ObtenerPoliticasPorDescuento")]
        public ClasificacionesPolitica ObtenerPoliticasPorDescuento(uint idDescuento)
        {
            return BMVentas.ObtenerPoliticasPorDescuento(idDescuento);
        }

        [HttpGet]
        [ActionName("ObtenerInfoPoliticasPorDescuento")]
        public PoliticaClasificacionModel ObtenerInfoPoliticasPorDescuento(uint idDescuento)
        {
            // Same shape as the article Info action, but each non-zero IdPolitica is resolved
            // through BMPoliticas.ObtenerPoliticaCredito into PoliticasCredito.
            ClasificacionesPolitica registros = BMVentas.ObtenerPoliticasPorDescuento(idDescuento);
            PoliticasCredito politicas = new PoliticasCredito();
            if (registros != null && registros.Count > 0)
            {
                foreach (ClasificacionPolitica item in registros)
                {
                    if (item.IdPolitica != 0)
                        politicas.Add(DataLibrary.BMPoliticas.ObtenerPoliticaCredito(item.IdPolitica));
                }
            }
            return new PoliticaClasificacionModel { Clasificaciones = registros, Politicas = politicas };
        }

        [HttpPost]
        [ActionName("AsociarDescuentoConPolitica")]
        public void AsociarDescuentoConPolitica(ClasificacionPolitica registro)
        {
            // As with the article link, the void return yields 204 No Content when the call
            // completes.
            BMVentas.AsociarDescuentoConPolitica(registro);
        }

        [HttpPost]
        [ActionName("AsociarDescuentoConPoliticas")]
        public PoliticaClasificacionModel AsociarDescuentoConPoliticas(ClasificacionesPolitica registros)
        {
            // Policy lookups follow only a successful bulk association; on failure the body is
            // null.
            if (BMVentas.AsociarDescuentoConPoliticas(registros))
            {
                PoliticasCredito politicas = new PoliticasCredito();
                foreach (ClasificacionPolitica item in registros)
                {
                    if (item.IdPolitica != 0)
                        politicas.Add(DataLibrary.BMPoliticas.ObtenerPoliticaCredito(item.IdPolitica));
                }
                return new PoliticaClasificacionModel { Clasificaciones = registros, Politicas = politicas};
            }
            return null;
        }

        [HttpGet]
        [ActionName("BorrarPoliticaPorDescuento")]
        public bool BorrarPoliticaPorDescuento(uint idClasificacionPolitica)
        {
            // Removes one policy link by its ClasificacionPolitica row id.
            return BMVentas.BorrarPoliticaPorDescuento(idClasificacionPolitica);
        }

        [HttpGet]
        [ActionName("BorrarPoliticasPorDescuento")]
        public bool BorrarPoliticasPorDescuento(uint idDescuento)
        {
            // Policy unlink keyed only by discount id.
            return BMVentas.BorrarPoliticasPorDescuento(idDescuento);
        }
        #endregion
    }
}
#endregion
