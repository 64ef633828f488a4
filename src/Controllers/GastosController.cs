/*
 * Serves expense-checking and return pages with the current user's profile as the model.
 * Comprobacion and Ver share one view, which tells them apart by ViewBag.Rastrear.
 */
namespace Nyx.Controllers
{
    using System.Web;
    using System.Web.Mvc;
    using Nyx.Entities;
    using Nyx.Models;

    [Zeion.Security.ZeionAuthorizeAttribute]
    public class GastosController : Controller
    {
        public ActionResult Comprobacion()
        {
            ViewBag.Rastrear = 0;
            return View(UserProfile.Current);
        }

        /// <summary>
        /// AutorizarDevolucion and AplicarDevoluciones render the same Devoluciones view.
        /// ViewBag.Tipo alone selects the operation.
        /// </summary>
        public ActionResult AutorizarDevolucion()
        {
            ViewBag.Tipo = TipoOperacion.AutorizarDevolucion;
            return View("Devoluciones", UserProfile.Current);
        }

        /// <summary>
        /// Sets the same Tipo as AutorizarDevolucion but renders the DevolucionesMobil view.
        /// </summary>
        public ActionResult AutorizarDevolucionMobil()
        {
            ViewBag.Tipo = TipoOperacion.AutorizarDevolucion;
            return View("DevolucionesMobil", UserProfile.Current);
        }

        public ActionResult AplicarDevoluciones()
        {
            ViewBag.Tipo = TipoOperacion.AplicarDevoluciones;
            return View("Devoluciones", UserProfile.Current);
        }

        /// <summary>
        /// Because id is a uint, ViewBag.Rastrear is never negative. An id of 0 gives the view the
        /// same value that Comprobacion sets.
        /// </summary>
        public ActionResult Ver(uint id)
        {
            ViewBag.Rastrear = id;
            return View("Comprobacion", UserProfile.Current);
        }
    }
}
