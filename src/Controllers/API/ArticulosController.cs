/*
 * Exposes the Marca, Linea, Extension, Articulo, Caracteristica, Precio, CambioPrecio, Flete and
 * ArticuloWeb records as HTTP actions, each a thin pass-through to a static method of BMArticulos,
 * plus BMSucursales for branches and regions. The controller keeps no state, so each request is
 * served on its own from its route, query string or body. Save actions turn the data layer's
 * boolean into either the saved record or null. Every bulk cancel or apply action uses the same
 * step to recover its id list from the raw query string when binding leaves it null.
 */
using System.Web.Http;
using Nyx.Entities;
using Nyx.Models;
using Nyx.DataLibrary;
using Telnotra.Security;
using System.Web;

namespace Nyx.Controllers.API
{
    /// <summary>
    /// The authorization attribute sits on the class, so it applies to every action below and no
    /// action can opt out of it here.
    /// </summary>
    [TelnotraAuthorizeAPI]
    public class ArticulosController : ApiController
    {
        /// <summary>
        /// Each action carries an ActionName. A route with an action segment matches that name, not
        /// the C# method name, and the verb attribute decides whether the action answers GET or
        /// POST.
        /// </summary>
        [HttpGet]
        [ActionName("ObtenerMarca")]
        public Marca ObtenerMarca(uint id)
        {
            return BMArticulos.ObtenerMarca(id);
        }

        [HttpPost]
        [ActionName("ObtenerMarcas")]
        public Marcas ObtenerMarcas(GenericModel opciones)
        {
            // Status and paging both come from the posted GenericModel. If the body is missing,
            // opciones is null and reading its properties throws before the data layer is called.
            return BMArticulos.ObtenerMarcas(opciones.Status, opciones.Pagina, opciones.Registros);
        }

        [HttpPost]
        [ActionName("GuardarMarca")]
        public Marca GuardarMarca(Marca registro)
        {
            // GuardarMarca takes the record by ref, so it may replace the instance. On true the
            // client gets whatever registro now holds; on false the action returns null and the
            // client gets an empty result instead of an error.
            if (BMArticulos.GuardarMarca(ref registro))
                return registro;
            return null;
        }

        [HttpGet]
        [ActionName("CancelarMarca")]
        public Marca CancelarMarca(uint id)
        {
            return BMArticulos.CancelarMarca(id);
        }

        [HttpGet]
        [ActionName("CancelarMarcas")]
        public Marcas CancelarMarcas(uint[] ids)
        {
            // Web API binds an array parameter from the body unless it is marked FromUri, so on a
            // GET ids normally arrives null. The fallback then parses the first query-string
            // value, whatever its key, with FromStringToUIntArray. With no query string at all,
            // ids stays null and is handed to the data layer as null.
            if (ids == null && System.Web.HttpContext.Current.Request.QueryString.Count > 0)
                ids = Telnotra.Helpers.Utilities.FromStringToUIntArray(System.Web.HttpContext.Current.Request.QueryString[0]);
            return BMArticulos.CancelarMarcas(ids);
        }

        [HttpGet]
        [ActionName("ObtenerLinea")]
        public Linea ObtenerLinea(uint id)
        {
            return BMArticulos.ObtenerLinea(id);
        }

        [HttpPost]
        [ActionName("ObtenerLineas")]
        public Lineas ObtenerLineas(LineaCaracteristicaModel opciones)
        {
            // Unlike the Marca listing, the filter here is a whole Linea object taken from
            // LineaCaracteristicaModel rather than a status value.
            return BMArticulos.ObtenerLineas(opciones.Linea, opciones.Pagina, opciones.Registros);
        }

        [HttpPost]
        [ActionName("GuardarLinea")]
        public Linea GuardarLinea(Linea registro)
        {
            if (BMArticulos.GuardarLinea(ref registro))
                return registro;
            return null;
        }

        [HttpGet]
        [ActionName("CancelarLinea")]
        public Linea CancelarLinea(uint id)
        {
            return BMArticulos.CancelarLinea(id);
        }

        [HttpGet]
        [ActionName("CancelarLineas")]
        public Lineas CancelarLineas(uint[] ids)
        {
            // Uses the same first-query-value fallback as CancelarMarcas, so a request with
            // several query parameters must put the id list first.
            if (ids == null && System.Web.HttpContext.Current.Request.QueryString.Count > 0)
                ids = Telnotra.Helpers.Utilities.FromStringToUIntArray(System.Web.HttpContext.Current.Request.QueryString[0]);
            return BMArticulos.CancelarLineas(ids);
        }

        [HttpPost]
        [ActionName("AgregarCaracteristicaLinea")]
        public bool AgregarCaracteristicaLinea(LineaCaracteristicaModel opciones)
        {
            // The data layer's boolean goes back to the client unchanged. The controller does not
            // check whether the line or the characteristic exists.
            return BMArticulos.AgregarCaracteristicaPorLinea(opciones.IdLinea, opciones.IdCaracteristica);
        }

        /// <summary>
        /// Callers reach this action as RemoverCaracteristicaLinea, its ActionName, even though the
        /// method is named EliminarCaracteristicaLinea.
        /// </summary>
        [HttpPost]
        [ActionName("RemoverCaracteristicaLinea")]
        public bool EliminarCaracteristicaLinea(LineaCaracteristicaModel opciones)
        {
            return BMArticulos.RemoverCaracteristicaPorLinea(opciones.IdLinea, opciones.IdCaracteristica);
        }

        [HttpGet]
        [ActionName("ObtenerExtension")]
        public Extension ObtenerExtension(uint id)
        {
            return BMArticulos.ObtenerExtension(id);
        }

        [HttpPost]
        [ActionName("ObtenerExtensiones")]
        public Extensiones ObtenerExtensiones(ExtensionCaracteristicaModel opciones)
        {
            // The filter comes from ExtensionCaracteristicaModel's Extension property, which
            // mirrors how ObtenerLineas reads its filter.
            return BMArticulos.ObtenerExtensiones(opciones.Extension, opciones.Pagina, opciones.Registros);
        }

        [HttpPost]
        [ActionName("GuardarExtension")]
        public Extension GuardarExtension(Extension registro)
        {
            // Same ref save pattern as GuardarMarca: the saved instance is returned on success,
            // null otherwise.
            if (BMArticulos.GuardarExtension(ref registro))
                return registro;
            return null;
        }

        [HttpGet]
        [ActionName("CancelarExtension")]
        public Extension CancelarExtension(uint id)
        {
            return BMArticulos.CancelarExtension(id);
        }

        [HttpGet]
        [ActionName("CancelarExtensiones")]
        public Extensiones CancelarExtensiones(uint[] ids)
        {
            if (ids == null && System.Web.HttpContext.Current.Request.QueryString.Count > 0)
                ids = Telnotra.Helpers.Utilities.FromStringToUIntArray(System.Web.HttpContext.Current.Request.QueryString[0]);
            return BMArticulos.CancelarExtensiones(ids);
        }

        [HttpPost]
        [ActionName("AgregarCaracteristicaExtension")]
        public bool AgregarCaracteristicaExtension(ExtensionCaracteristicaModel opciones)
        {
            return BMArticulos.AgregarCaracteristicaPorExtension(opciones.IdExtension, opciones.IdCaracteristica);
        }

        [HttpPost]
        [ActionName("RemoverCaracteristicaExtension")]
        public bool RemoverCaracteristicaExtension(ExtensionCaracteristicaModel opciones)
        {
            return BMArticulos.RemoverCaracteristicaPorExtension(opciones.IdExtension, opciones.IdCaracteristica);
        }

        [HttpGet]
        [ActionName("ObtenerArticulo")]
        public Articulo ObtenerArticulo(uint id)
        {
            return BMArticulos.ObtenerArticulo(id);
        }

        [HttpGet]
        [ActionName("ObtenerInfoArticulo")]
        public Articulo ObtenerInfoArticulo(uint idArticulo, uint idSucursal, uint idPolitica)
        {
            // All three ids come from the query string, and the article is returned with the price
            // resolved for that branch and policy.
            return BMArticulos.ObtenerArticuloConPrecioPolitica(idArticulo, idSucursal, idPolitica);
        }

        [HttpPost]
        [ActionName("ObtenerInfoArticulos")]
        public Articulos ObtenerInfoArticulos(InfoArticulosModel opciones)
        {
            // Builds the list one article at a time with the same data call that
            // ObtenerInfoArticulo uses, so n ids cost n separate lookups.
            Articulos resultados = new Articulos();
            Articulo cache;
            // A null IdArticulos throws when enumerated. Duplicate ids produce duplicate entries,
            // in input order.
            foreach (uint id in opciones.IdArticulos)
            {
                cache = BMArticulos.ObtenerArticuloConPrecioPolitica(id, opciones.IdSucursal, opciones.IdPolitica);
                // Articles the data layer returns null for are skipped, so the result can be
                // shorter than the request and positions need not line up. For example, ids 5, 7
                // and 9, where 7 yields null, return two articles, 5 then 9.
                if (cache != null)
                    resultados.Add(cache);
            }
            return resultados;
        }

        [HttpPost]
        [ActionName("ObtenerArticulos")]
        public Articulos ObtenerArticulos(ArticuloCaracteristicaModel parametros)
        {
            // The Articulo property serves as the filter object; paging comes from the same model.
            return BMArticulos.ObtenerArticulos(parametros.Articulo, parametros.Pagina, parametros.Registros);
        }

        [HttpGet]
        [ActionName("ObtenerArticulosPorPaquete")]
        public Articulos ObtenerArticulosPorPaquete(uint idDescuento)
        {
            return BMArticulos.ObtenerArticulosPorPaquete(idDescuento);
        }

        [HttpPost]
        [ActionName("BuscarProveedor")]
        public Articulos BuscarProveedor(ArticuloCaracteristicaModel parametros)
        {
            // Reads Descripcion and Status through parametros.Articulo, so the posted model must
            // include an Articulo or the action throws. This calls the Buscar overload whose first
            // argument is the provider id.
            return BMArticulos.Buscar(parametros.IdProveedor, parametros.Articulo.Descripcion, parametros.Articulo.Status, parametros.Pagina, parametros.Registros);
        }

        [HttpPost]
        [ActionName("BuscarDisponibles")]
        public Articulos BuscarDisponibles(ArticuloCaracteristicaModel parametros)
        {
            // Same shape as BuscarProveedor, but the first argument is IdSucursal and a separate
            // data method is called.
            return BMArticulos.BuscarDisponibles(parametros.IdSucursal, parametros.Articulo.Descripcion, parametros.Articulo.Status, parametros.Pagina, parametros.Registros);
        }

        [HttpPost]
        [ActionName("BuscarArticulos")]
        public Articulos BuscarArticulos(ArticuloCaracteristicaModel parametros)
        {
            // Uses the Buscar overload without a provider id, so only description, status and
            // paging narrow the results.
            return BMArticulos.Buscar(parametros.Articulo.Descripcion, parametros.Articulo.Status, parametros.Pagina, parametros.Registros);
        }

        [HttpPost]
        [ActionName("GuardarArticulo")]
        public Articulo GuardarArticulo(Articulo registro)
        {
            // Same ref save pattern: the updated registro on success, null on failure.
            if (BMArticulos.GuardarArticulo(ref registro))
                return registro;
            return null;
        }

        [HttpGet]
        [ActionName("CancelarArticulo")]
        public Articulo CancelarArticulo(uint id)
        {
            return BMArticulos.CancelarArticulo(id);
        }

        [HttpGet]
        [ActionName("CancelarArticulos")]
        public Articulos CancelarArticulos(uint[] ids)
        {
            if (ids == null && System.Web.HttpContext.Current.Request.QueryString.Count > 0)
                ids = Telnotra.Helpers.Utilities.FromStringToUIntArray(System.Web.HttpContext.Current.Request.QueryString[0]);
            return BMArticulos.CancelarArticulos(ids);
        }

        [HttpPost]
        [ActionName("AgregarCaracteristicaArticulo")]
        public Caracteristica AgregarCaracteristicaArticulo(ArticuloCaracteristicaModel opciones)
        {
            // Unlike the line and extension variants, this one also passes a Valor and returns a
            // Caracteristica rather than a boolean.
            return BMArticulos.AgregarCaracteristicaPorArticulo(opciones.IdArticulo, opciones.IdCaracteristica, opciones.Valor);
        }

        /// <summary>
        /// Removal is a GET here with both ids in the query string, whereas the line and extension
        /// removals are POSTs with a body.
        /// </summary>
        [HttpGet]
        [ActionName("EliminarCaracteristicaArticulo")]
        public bool EliminarCaracteristicaArticulo(uint idArticulo, uint idCaracteristica)
        {
            return BMArticulos.RemoverCaracteristicaPorArticulo(idArticulo, idCaracteristica);
        }

        [HttpGet]
        [ActionName("ObtenerSucursalesPorArticulo")]
        public Sucursales ObtenerSucursalesPorArticulo(uint idArticulo)
        {
            return (BMArticulos.ObtenerSucursalesPorArticulo(idArticulo));
        }

        [HttpGet]
        [ActionName("AsociarArticuloConSucursal")]
        public Sucursal AsociarArticuloConSucursal(uint idArticulo, uint idSucursal)
        {
            // Association and lookup are two separate calls. The branch is loaded only after
            // AsociarArticuloConSucursal returns true; otherwise the client gets null.
            if (BMArticulos.AsociarArticuloConSucursal(idArticulo, idSucursal))
                return BMSucursales.ObtenerSucursal(idSucursal);
            return null;

        }
        [HttpGet]
        [ActionName("BorrarSucursalPorArticulo")]
        public bool BorrarSucursalPorArticulo(uint idArticulo, uint idSucursal)
        {
            // Removes one article-branch link and returns the data layer's boolean as is.
            return (BMArticulos.BorrarSucursalPorArticulo(idArticulo, idSucursal));
        }

        [HttpGet]
        [ActionName("BorrarSucursalesPorArticulo")]
        public bool BorrarSucursalesPorArticulo(uint idArticulo)
        {
            // Takes only the article id and passes it on, so every branch link of that article is
            // handed to the data layer for removal in one call.
            return (BMArticulos.BorrarSucursalesPorArticulo(idArticulo));
        }

        [HttpGet]
        [ActionName("ObtenerCaracteristica")]
        public Caracteristica ObtenerCaracteristica(uint id)
        {
            return BMArticulos.ObtenerCaracteristica(id);
        }

        [HttpPost]
        [ActionName("ObtenerCaracteristicas")]
        public Caracteristicas ObtenerCaracteristicas(GenericModel opciones)
        {
            return BMArticulos.ObtenerCaracteristicas(opciones.Status, opciones.Pagina, opciones.Registros);
        }

        [HttpPost]
        [ActionName("BuscarCaracteristicas")]
        public Caracteristicas BuscarCaracteristicas(GenericModel opciones)
        {
            // Adds a Nombre filter on top of the status and paging that ObtenerCaracteristicas
            // uses.
            return BMArticulos.BuscarCaracteristicas(opciones.Nombre, opciones.Status, opciones.Pagina, opciones.Registros);
        }

        [HttpPost]
        [ActionName("GuardarCaracteristica")]
        public Caracteristica GuardarCaracteristica(Caracteristica registro)
        {
            // Same ref save pattern as the other Guardar actions.
            if (BMArticulos.GuardarCaracteristica(ref registro))
                return registro;
            return null;
        }

        [HttpGet]
        [ActionName("CancelarCaracteristica")]
        public Caracteristica CancelarCaracteristica(uint id)
        {
            return BMArticulos.CancelarCaracteristica(id);
        }

        [HttpGet]
        [ActionName("CancelarCaracteristicas")]
        public Caracteristicas CancelarCaracteristicas(uint[] ids)
        {
            if (ids == null && System.Web.HttpContext.Current.Request.QueryString.Count > 0)
                ids = Telnotra.Helpers.Utilities.FromStringToUIntArray(System.Web.HttpContext.Current.Request.QueryString[0]);
            return BMArticulos.CancelarCaracteristicas(ids);
        }

        [HttpGet]
        [ActionName("ObtenerPrecio")]
        public Precio ObtenerPrecio(uint id)
        {
            return BMArticulos.ObtenerPrecio(id);
        }

        [HttpPost]
        [ActionName("ObtenerPrecios")]
        public Precios ObtenerPrecios(ArticuloPrecioModel opciones)
        {
            // Filters by Tipo and Status from ArticuloPrecioModel, then pages.
            return BMArticulos.ObtenerPrecios(opciones.Tipo, opciones.Status, opciones.Pagina, opciones.Registros);
        }

        [HttpPost]
        [ActionName("GuardarPrecio")]
        public Precio GuardarPrecio(Precio registro)
        {
            // GuardarPrecio is called without ref, so the action always returns the same registro
            // instance it received whenever the call reports success.
            if (BMArticulos.GuardarPrecio(registro))
                return registro;
            return null;
        }

        [HttpGet]
        [ActionName("CancelarPrecio")]
        public Precio CancelarPrecio(uint id)
        {
            return BMArticulos.CancelarPrecio(id);
        }

        [HttpGet]
        [ActionName("CancelarPrecios")]
        public Precios CancelarPrecios(uint[] ids)
        {
            if (ids == null && System.Web.HttpContext.Current.Request.QueryString.Count > 0)
                ids = Telnotra.Helpers.Utilities.FromStringToUIntArray(System.Web.HttpContext.Current.Request.QueryString[0]);
            return BMArticulos.CancelarPrecios(ids);
        }

        [HttpGet]
        [ActionName("ObtenerPrecioPorTipo")]
        public decimal ObtenerPrecioPorTipo(uint idRegion, uint idArticulo, uint idPrecio)
        {
            // Delegates to the three-argument ObtenerPrecio overload, not the single-id one used
            // by the ObtenerPrecio action, and returns a bare decimal.
            return BMArticulos.ObtenerPrecio(idRegion, idArticulo, idPrecio);
        }

        [HttpGet]
        [ActionName("ObtenerPreciosPorArticulo")]
        public ArticuloPrecios ObtenerPreciosPorArticulo(uint idarticulo, uint idregion, TipoPrecio tipo, Status status)
        {
            // tipo and status are enum parameters bound from the query string along with the two
            // ids.
            return BMArticulos.ObtenerPreciosPorArticulo(idarticulo, idregion, tipo, status);
        }

        [HttpGet]
        [ActionName("ObtenerInfoCambioPrecios")]
        public InfoCambioPrecioModel ObtenerInfoCambioPrecios(uint idarticulo)
        {
            // Gathers, for one article, the active regions, its cost, its active prices and the
            // active price list, each from an independent data call run in initializer order.
            // Literal zeros are passed for the region and type arguments and for the price-list
            // paging.
            return new InfoCambioPrecioModel()
            {
                Regiones = BMSucursales.ObtenerRegiones( Status.Activo ),
                Costo = BMArticulos.ObtenerCosto(idarticulo),        
                Importes = BMArticulos.ObtenerPreciosPorArticulo( idarticulo, 0, 0, Status.Activo),
                Precios = BMArticulos.ObtenerPrecios( 0, Status.Activo, 0, 0)
            };
        }

        [HttpPost]
        [ActionName("BuscarPrecios")]
        public Articulos BuscarPrecios(ArticuloPrecioModel opciones)
        {
            // Although named BuscarPrecios, this calls the five-argument ObtenerPrecios overload
            // and returns Articulos rather than Precios.
            return BMArticulos.ObtenerPrecios(opciones.Articulo, opciones.IdRegion, opciones.Status, opciones.Pagina, opciones.Registros);
        }

        [HttpGet]
        [ActionName("ObtenerCambioPrecio")]
        public CambioPrecio ObtenerCambioPrecio(uint id)
        {
            return BMArticulos.ObtenerCambioPrecio(id);
        }

        /// <summary>
        /// This C# method overloads ObtenerCambioPrecio; the separate ActionName
        /// ObtenerCambiosPrecioPorArticulo is what tells the two actions apart.
        /// </summary>
        [HttpGet]
        [ActionName("ObtenerCambiosPrecioPorArticulo")]
        public CambiosPrecio ObtenerCambioPrecio(uint idArticulo, uint idRegion, StatusCambioPrecio status)
        {
            return BMArticulos.ObtenerCambiosPrecioPorArticulo(idArticulo, idRegion, status);
        }

        [HttpGet]
        [ActionName("AplicarCambioPrecio")]
        public CambioPrecio AplicarCambioPrecio(uint id)
        {
            // Applying a change is done through a GET, and the changed record comes back from the
            // data layer.
            return BMArticulos.AplicarCambioPrecio(id);
        }

        [HttpGet]
        [ActionName("AplicarCambiosPrecio")]
        public CambiosPrecio AplicarCambiosPrecio(uint[] ids)
        {
            if (ids == null && System.Web.HttpContext.Current.Request.QueryString.Count > 0)
                ids = Telnotra.Helpers.Utilities.FromStringToUIntArray(System.Web.HttpContext.Current.Request.QueryString[0]);
            return BMArticulos.AplicarCambiosPrecio(ids);
        }

        [HttpPost]
        [ActionName("GuardarCambioPrecio")]
        public CambioPrecio GuardarCambioPrecio(CambioPrecio registro)
        {
            // No ref here, so on success the client gets back the instance it posted.
            if (BMArticulos.GuardarCambioPrecio(registro))
                return registro;
            return null;
        }

        [HttpPost]
        [ActionName("GuardarCambiosPrecio")]
        public CambiosPrecio GuardarCambiosPrecio(CambiosPrecio registros)
        {
            // The collection is saved in one call and reported as a whole: either every posted
            // record comes back or null, with no result per record.
            if (BMArticulos.GuardarCambiosPrecio(registros))
                return registros;
            return null;
        }

        [HttpGet]
        [ActionName("CancelarCambioPrecio")]
        public CambioPrecio CancelarCambioPrecio(uint id)
        {
            return BMArticulos.CancelarCambioPrecio(id);
        }

        [HttpGet]
        [ActionName("CancelarCambiosPrecio")]
        public CambiosPrecio CancelarCambiosPrecio(uint[] ids)
        {
            if (ids == null && System.Web.HttpContext.Current.Request.QueryString.Count > 0)
                ids = Telnotra.Helpers.Utilities.FromStringToUIntArray(System.Web.HttpContext.Current.Request.QueryString[0]);
            return BMArticulos.CancelarCambiosPrecio(ids);
        }

        [HttpGet]
        [ActionName("ObtenerCosto")]
        public decimal ObtenerCosto(uint idarticulo)
        {
            // Returns the same value that ObtenerInfoCambioPrecios puts in its Costo field.
            return BMArticulos.ObtenerCosto(idarticulo);
        }

        [HttpPost]
        [ActionName("ObtenerTablaClasificaciones")]
        public TablaClasificaciones ObtenerTablaClasificaciones()
        {
            // Marked POST though it takes no parameters, so callers must POST even with an empty
            // body.
            return BMArticulos.ObtenerTablaClasificaciones();
        }

        [HttpGet]
        [ActionName("ObtenerFlete")]
        public Flete ObtenerFlete(uint id)
        {
            return BMArticulos.ObtenerFlete(id);
        }

        [HttpGet]
        [ActionName("ObtenerFletePorOrigenDestino")]
        public Flete ObtenerFletePorOrigenDestino(uint idOrigen, uint idDestino)
        {
            // Looks up a freight by its origin and destination pair using the two-argument
            // ObtenerFlete overload.
            return BMArticulos.ObtenerFlete(idOrigen, idDestino);
        }

        [HttpPost]
        [ActionName("ObtenerFletes")]
        public Fletes ObtenerFletes(ArticuloFleteModel opciones)
        {
            return BMArticulos.ObtenerFletes(opciones.Flete, opciones.Pagina, opciones.Registros);
        }

        [HttpPost]
        [ActionName("BuscarFletes")]
        public Fletes BuscarFletes(ArticuloFleteModel opciones)
        {
            // Takes the same arguments as ObtenerFletes but calls BuscarFletes, so the two actions
            // differ only in which data method reads the Flete filter.
            return BMArticulos.BuscarFletes(opciones.Flete, opciones.Pagina, opciones.Registros);
        }

        [HttpPost]
        [ActionName("GuardarFlete")]
        public Flete GuardarFlete(Flete registro)
        {
            // No ref: on success the posted Flete instance is returned.
            if (BMArticulos.GuardarFlete(registro))
                return registro;
            return null;
        }

        [HttpGet]
        [ActionName("CancelarFlete")]
        public Flete CancelarFlete(uint id)
        {
            return BMArticulos.CancelarFlete(id);
        }

        [HttpGet]
        [ActionName("CancelarFletes")]
        public Fletes CancelarFletes(uint[] ids)
        {
            if (ids == null && System.Web.HttpContext.Current.Request.QueryString.Count > 0)
                ids = Telnotra.Helpers.Utilities.FromStringToUIntArray(System.Web.HttpContext.Current.Request.QueryString[0]);
            return BMArticulos.CancelarFletes(ids);
        }

        [HttpGet]
        [ActionName("ObtenerArticuloWeb")]
        public ArticuloWeb ObtenerArticuloWeb(uint id)
        {
            // Reads through ObtenerParaWeb, so the web data is separate from what ObtenerArticulo
            // returns.
            return BMArticulos.ObtenerParaWeb(id);
        }

        [HttpPost]
        [ActionName("GuardarArticuloWeb")]
        public ArticuloWeb GuardarArticuloWeb(ArticuloWeb registro)
        {
            // Saved through GuardarParaWeb without ref; the posted instance is returned on success
            // and null otherwise.
            if (BMArticulos.GuardarParaWeb(registro))
                return registro;
            return null;
        }

    }
}
