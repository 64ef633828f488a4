/*
 * Exposes warehouse stock over HTTP through thin actions that each pass their arguments straight
 * to a static BMAlmacenes method and return its result; the controller keeps no state between
 * requests. Three kinds of stock appear: physical and available, looked up by branch and article,
 * and fiscal, looked up by article alone. Kardex entries for each kind are read by id or by a
 * paged filter, and they can be saved. Physical entries also have authorize, apply, revert, split,
 * cancel and credit-note request actions. POST actions read a model from the request body, and GET
 * actions read simple values from the query string.
 */
using System.Web.Http;
using Nyx.DataLibrary;
using Nyx.Entities;
using Nyx.Models;
using Telnotra.Helpers;
using Telnotra.Security;

namespace Nyx.Controllers.API
{
    /// <summary>
    /// Every action in this controller sits behind TelnotraAuthorizeAPI, so a request is rejected
    /// before any stock lookup or movement runs unless that filter lets it through.
    /// </summary>
    [TelnotraAuthorizeAPI]
    public class AlmacenesController : ApiController
    {
        /// <summary>
        /// Wraps the single physical quantity in an Existencia that echoes the branch and article
        /// from the request, so the caller can match the answer to what it asked. The model is
        /// dereferenced directly, so a body that binds to null throws before BMAlmacenes is
        /// reached.
        /// </summary>
        [HttpPost]
        [ActionName("ObtenerExistenciaFisica")]
        public Existencia ObtenerExistenciaFisica(ExistenciaModel opciones)
        {
            return new Existencia()
            {
                IdSucursal = opciones.IdSucursal,
                IdArticulo = opciones.IdArticulo,
                Cantidad = BMAlmacenes.ObtenerExistenciaFisica(opciones.IdSucursal, opciones.IdArticulo)
            };
        }
        /// <summary>
        /// Same shape as ObtenerExistenciaFisica, but Cantidad comes from the available-stock
        /// lookup instead of the physical one.
        /// </summary>
        [HttpPost]
        [ActionName("ObtenerExistenciaDisponible")]
        public Existencia ObtenerExistenciaDisponible(ExistenciaModel opciones)
        {
            return new Existencia()
            {
                IdSucursal = opciones.IdSucursal,
                IdArticulo = opciones.IdArticulo,
                Cantidad = BMAlmacenes.ObtenerExistenciaDisponible(opciones.IdSucursal, opciones.IdArticulo)
            };
        }
        /// <summary>
        /// The fiscal lookup takes only the article, so there is no branch to echo and IdSucursal
        /// is fixed at 0. For idArticulo 15 the reply is IdSucursal 0, IdArticulo 15 and the fiscal
        /// quantity.
        /// </summary>
        [HttpGet]
        [ActionName("ObtenerExistenciaFiscal")]
        public Existencia ObtenerExistenciaFiscal(uint idArticulo)
        {
            return new Existencia()
            {
                IdSucursal = 0,
                IdArticulo = idArticulo,
                Cantidad = BMAlmacenes.ObtenerExistenciaFiscal(idArticulo)
            };
        }
        /// <summary>
        /// Builds all three figures for one article in one reply through three separate BMAlmacenes
        /// calls. Fiscal ignores idSucursal, so two branches asking about the same article get the
        /// same Fiscal value but their own Fisica and Disponible.
        /// </summary>
        [HttpGet]
        [ActionName("ObtenerExistenciasPorArticulo")]
        public ExistenciasModel ObtenerExistenciasPorArticulo(uint idSucursal, uint idArticulo)
        {
            return new ExistenciasModel()
            {
                IdSucursal = idSucursal,
                IdArticulo = idArticulo,
                Fisica = BMAlmacenes.ObtenerExistenciaFisica(idSucursal, idArticulo),
                Disponible = BMAlmacenes.ObtenerExistenciaDisponible(idSucursal, idArticulo),
                Fiscal = BMAlmacenes.ObtenerExistenciaFiscal(idArticulo)
            };
        }

        [HttpGet]
        [ActionName("ObtenerKardexExistenciaFisicaPorId")]
        public ExistenciaFisica ObtenerKardexExistenciaFisicaPorId(uint id)
        {
            return BMAlmacenes.ObtenerExistenciaFisicaPorId(id);
        }
        /// <summary>
        /// Paged kardex query: request.Existencia carries the filter, FechaInicial and FechaFinal
        /// bound the date range, and Pagina and Registros select the page, all passed through
        /// unchanged.
        /// </summary>
        [HttpPost]
        [ActionName("ObtenerKardexExistenciaFisica")]
        public ExistenciasFisicas ObtenerKardexExistenciaFisica(ExistenciaFisicaModel request)
        {
            return BMAlmacenes.ObtenerExistenciaFisica(request.Existencia, request.FechaInicial, request.FechaFinal, request.Pagina, request.Registros);
        }

        /// <summary>
        /// Only the boolean result of the save reaches the caller; the saved entry itself is not
        /// sent back.
        /// </summary>
        [HttpPost]
        [ActionName("GuardarKardexExistenciaFisica")]
        public bool GuardarKardexExistenciaFisica(ExistenciaFisica request)
        {
            return BMAlmacenes.GuardarExistenciaFisica(request);
        }

        /// <summary>
        /// Authorize, apply, revert, split and cancel each take an entry id and hand it straight
        /// on. This controller checks no order among those steps.
        /// </summary>
        [HttpGet]
        [ActionName("AutorizarKardexExistenciaFisica")]
        public bool AutorizarKardexExistenciaFisica(uint id)
        {
            return BMAlmacenes.AutorizarExistenciaFisica(id);
        }

        [HttpGet]
        [ActionName("AplicarKardexExistenciaFisica")]
        public bool AplicarKardexExistenciaFisica(uint id)
        {
            return BMAlmacenes.AplicarExistenciaFisica(id);
        }

        /// <summary>
        /// Batch form of applying: the entry ids and the Series from the model go together to
        /// AplicarExistenciasFisicas, which answers with a collection of entries rather than a
        /// single boolean.
        /// </summary>
        [HttpPost]
        [ActionName("AplicarKardexExistenciasFisicas")]
        public ExistenciasFisicas AplicarKardexExistenciasFisicas(AplicarExistenciasModel opciones)
        {
            return BMAlmacenes.AplicarExistenciasFisicas(opciones.Ids, opciones.Series);
        }

        [HttpGet]
        [ActionName("RevertirExistenciaFisica")]
        public ExistenciaFisica RevertirExistenciaFisica(uint id)
        {
            return BMAlmacenes.RevertirExistenciaFisica(id);
        }

        /// <summary>
        /// cantidad and idMotivoCambioEntrada are unsigned, so a negative quantity or reason id
        /// cannot bind and reach the split.
        /// </summary>
        [HttpGet]
        [ActionName("DividirExistenciaFisica")]
        public ExistenciaFisica DividirExistenciaFisica(uint id, uint cantidad, uint idMotivoCambioEntrada)
        {
            return BMAlmacenes.DividirExistenciaFisica(id, cantidad, idMotivoCambioEntrada);
        }

        /// <summary>
        /// Logical.Yes is always passed as the third argument, so HTTP callers cannot choose any
        /// other value for it.
        /// </summary>
        [HttpGet]
        [ActionName("CancelarExistenciaFisica")]
        public bool CancelarExistenciaFisica(uint id, string observaciones)
        {
            return BMAlmacenes.CancelarExistenciaFisica(id, observaciones, Logical.Yes);
        }

        [HttpGet]
        [ActionName("ObtenerKardexExistenciaDisponiblePorId")]
        public ExistenciaDisponible ObtenerKardexExistenciaDisponiblePorId(uint id)
        {
            return BMAlmacenes.ObtenerExistenciaDisponiblePorId(id);
        }
        /// <summary>
        /// Unlike the physical kardex query, the available one takes no date range, only the filter
        /// entity and the page.
        /// </summary>
        [HttpPost]
        [ActionName("ObtenerKardexExistenciaDisponible")]
        public ExistenciasDisponibles ObtenerKardexExistenciaDisponible(ExistenciaDisponibleModel request)
        {
            return BMAlmacenes.ObtenerExistenciaDisponible(request.Existencia, request.Pagina, request.Registros);
        }

        [HttpGet]
        [ActionName("ObtenerExistenciasDisponiblesPorGrupo")]
        public Existencias ObtenerExistenciasDisponiblesPorGrupo(uint idSucursal, uint idArticulo)
        {
            return BMAlmacenes.ObtenerExistenciasDisponiblesPorGrupo(idSucursal, idArticulo);
        }
        /// <summary>
        /// soloExistencias is passed through unchanged, so the caller decides whether BMAlmacenes
        /// filters by existing stock.
        /// </summary>
        [HttpGet]
        [ActionName("ObtenerExistenciasDisponiblesPorSucursal")]
        public ExistenciaArticulos ObtenerExistenciasDisponiblesPorSucursal(uint idSucursal, bool soloExistencias)
        {
            return BMAlmacenes.ObtenerExistenciasDisponiblesPorSucursal(idSucursal, soloExistencias);
        }
        [HttpGet]
        [ActionName("ObtenerExistenciasDisponiblesPorArticulo")]
        public Existencias ObtenerExistenciasDisponiblesPorArticulo(uint idArticulo, bool soloConExistencia)
        {
            return BMAlmacenes.ObtenerExistenciasDisponiblesPorArticulo(idArticulo, soloConExistencia);
        }

        [HttpPost]
        [ActionName("GuardarKardexExistenciaDisponible")]
        public bool GuardarKardexExistenciaDisponible(ExistenciaDisponible request)
        {
            return BMAlmacenes.GuardarExistenciaDisponible(request);
        }

        /// <summary>
        /// Paging values are signed ints passed through as given; this action does not range-check
        /// them.
        /// </summary>
        [HttpGet]
        [ActionName("BuscarExistenciaArticulos")]
        public ExistenciaArticulos BuscarExistenciaArticulos(string criterio, uint idSucursal, int pagina, int registros)
        {
            return BMAlmacenes.BuscarExistenciaArticulos(criterio, idSucursal, pagina, registros);
        }
        [HttpGet]
        [ActionName("BuscarExistenciaArticulosConPrecio")]
        public ExistenciaArticulosPrecio BuscarExistenciaArticulosConPrecio(string criterio, uint idSucursal, uint idPrecio, int pagina, int registros)
        {
            return BMAlmacenes.BuscarExistenciaArticulosConPrecio(criterio, idSucursal, idPrecio, pagina, registros);
        }

        /// <summary>
        /// The action name and the BMAlmacenes method differ: this calls the ConDescripcion
        /// variant, which returns an ExistenciasDescripcion.
        /// </summary>
        [HttpGet]
        [ActionName("ObtenerExistenciasDisponiblesParaDistribucion")]
        public ExistenciasDescripcion ObtenerExistenciasDisponiblesParaDistribucion(uint idSucursal, uint idArticulo)
        {
            return BMAlmacenes.ObtenerExistenciasDisponiblesParaDistribucionConDescripcion(idSucursal, idArticulo);
        }
        [HttpGet]
        [ActionName("BuscarDisponibleArticulosParaDistribucion")]
        public ExistenciasDescripcion BuscarDisponibleArticulosParaDistribucion(string criterio, uint idSucursal, uint idMarca, uint idLinea, uint idExtension, bool agrupado, int pagina, int registros)
        {
            return BMAlmacenes.BuscarDisponibleArticulosParaDistribucion(criterio, idSucursal, idMarca, idLinea, idExtension, agrupado, pagina, registros);
        }
        /// <summary>
        /// An empty general value in the query string can bind as null.
        /// </summary>
        [HttpGet]
        [ActionName("buscarDisponibleArticulosEspeciales")]
        public System.Data.DataSet buscarDisponibleArticulosEspeciales(uint linea, string general, int pagina, int registros)
        {
            // It is replaced with an empty string so BMAlmacenes always receives a non-null
            // string.
            if (general == null) { general = ""; }
            return BMAlmacenes.buscarDisponibleArticulosEspeciales(linea, general, pagina, registros);
        }

        [HttpGet]
        [ActionName("obtenerArticulosEspecialesPorId")]
        public System.Data.DataSet obtenerArticulosEspecialesPorId(uint linea, string general, uint tenerIdArtEspecial, int pagina, int registros)
        {
            // Same null-to-empty replacement for general as in
            // buscarDisponibleArticulosEspeciales.
            if (general == null) { general = ""; }
            return BMAlmacenes.obtenerArticulosEspecialesPorId(linea, general, tenerIdArtEspecial, pagina, registros);
        }

        /// <summary>
        /// The article, both branch ids and the quantity go straight to BMAlmacenes with no checks
        /// here, and whatever DataSet it builds is returned. The numbered variants below follow the
        /// same pattern with extra or different arguments.
        /// </summary>
        [HttpGet]
        [ActionName("GuardarPeticionesEspeciales")]
        public System.Data.DataSet GuardarPeticionesEspeciales(uint idarticulo, uint idsucursaldestino, uint idsucursalOrigen, uint cantidad, int pagina, int registros)
        {
            return BMAlmacenes.GuardarPeticionesEspeciales(idarticulo, idsucursaldestino, idsucursalOrigen, cantidad, pagina, registros);
        }

        /// <summary>
        /// Both string parameters are passed on unparsed, so their format is whatever BMAlmacenes
        /// reads from them.
        /// </summary>
        [HttpGet]
        [ActionName("buscarDisponibleArticulosEspecialesBaja")]
        public System.Data.DataSet buscarDisponibleArticulosEspecialesBaja(string sendstringarrayIdDestino, string sendstringarrayIdOrigen, uint articulo, int pagina, int registros)
        {

            return BMAlmacenes.buscarDisponibleArticulosEspecialesBaja(sendstringarrayIdDestino, sendstringarrayIdOrigen, articulo, pagina, registros);
        }

        /// <summary>
        /// Takes no arguments and returns the DataSet from BMAlmacenes as is.
        /// </summary>
        [HttpGet]
        [ActionName("EjecutarUnionTabla")]
        public System.Data.DataSet EjecutarUnionTabla()
        {
            return BMAlmacenes.EjecutarUnionTabla();
        }

        [HttpGet]
        [ActionName("GuardarPeticionesEspecialesdos")]
        public System.Data.DataSet GuardarPeticionesEspecialesdos(uint tenemosid, uint idarticulo, uint idsucursaldestino, uint idsucursalOrigen, uint cantidad, int pagina, int registros)
        {
            return BMAlmacenes.GuardarPeticionesEspecialesdos(tenemosid, idarticulo, idsucursaldestino, idsucursalOrigen, cantidad, pagina, registros);
        }

        [HttpGet]
        [ActionName("GuardarPeticionesEspeciales15")]
        public System.Data.DataSet GuardarPeticionesEspeciales15(uint idarticulo, string sendfinta, uint idsucursalOrigen, int pagina, int registros)
        {
            return BMAlmacenes.GuardarPeticionesEspeciales15(idarticulo, sendfinta, idsucursalOrigen, pagina, registros);
        }

        [HttpGet]
        [ActionName("GuardarPeticionesEspeciales2")]
        public System.Data.DataSet GuardarPeticionesEspeciales2(uint idd, uint idarticulo, uint idsucursaldestino, uint idsucursalOrigen, uint cantidad, int pagina, int registros)
        {
            return BMAlmacenes.GuardarPeticionesEspeciales2(idd, idarticulo, idsucursaldestino, idsucursalOrigen, cantidad, pagina, registros);
        }

        [HttpGet]
        [ActionName("ObtenerKardexExistenciaFiscalPorId")]
        public ExistenciaFiscal ObtenerKardexExistenciaFiscalPorId(uint id)
        {
            return BMAlmacenes.ObtenerExistenciaFiscalPorId(id);
        }
        /// <summary>
        /// Fiscal kardex query: like the available one, it takes the filter and page but no date
        /// range.
        /// </summary>
        [HttpPost]
        [ActionName("ObtenerKardexExistenciaFiscal")]
        public ExistenciasFiscales ObtenerKardexExistenciaFiscal(ExistenciaFiscalModel request)
        {
            return BMAlmacenes.ObtenerExistenciaFiscal(request.Existencia, request.Pagina, request.Registros);
        }

        [HttpPost]
        [ActionName("GuardarKardexExistenciaFiscal")]
        public bool GuardarKardexExistenciaFiscal(ExistenciaFiscal request)
        {
            return BMAlmacenes.GuardarExistenciaFiscal(request);
        }

        /// <summary>
        /// Only Movimiento and Status are read from the posted MotivoCambioEntrada; any other
        /// fields in the body are ignored.
        /// </summary>
        [HttpPost]
        [ActionName("ObtenerPorTipoStatus")]
        public MotivosCambioEntrada ObtenerPorTipoStatus(MotivoCambioEntrada opciones)
        {
            return BMAlmacenes.ObtenerPorTipoStatus(opciones.Movimiento, opciones.Status);
        }
        /// <summary>
        /// Takes the same model as the physical kardex query (filter, date range and page) but
        /// answers with entries from the credit-note request lookup.
        /// </summary>
        [HttpPost]
        [ActionName("ObtenerSolicitudesNotasCredito")]
        public ExistenciasFisicas ObtenerSolicitudesNotasCredito(ExistenciaFisicaModel request)
        {
            return BMAlmacenes.ObtenerSolicitudesNotasCredito(request.Existencia, request.FechaInicial, request.FechaFinal, request.Pagina, request.Registros);
        }
        /// <summary>
        /// Only request.Ids is read; the generated requests come back as an ExistenciasFisicas
        /// collection.
        /// </summary>
        [HttpPost]
        [ActionName("GenerarSolicitudNC")]
        public ExistenciasFisicas GenerarSolicitudNC(SolicitarNotaCreditoModel request)
        {
            return BMAlmacenes.GenerarSolicitudNC(request.Ids);
        }
    }
}
