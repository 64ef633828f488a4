/*
 * Serves the installation capture, tracking and lookup pages with the current user's profile as
 * the model. Captura and CapturaPorId share the Captura view, which gets ViewBag.Precargar as
 * either 0 or the route id.
 */
namespace Nyx.Controllers
{
    using System.Web;
    using System.Web.Mvc;
    using Nyx.Entities;
    using Nyx.Models;

    [Zeion.Security.ZeionAuthorizeAttribute]
    public class InstalacionesController : Controller
    {
        public ActionResult Captura()
        {
            ViewBag.Precargar = 0;
            return View("Captura", UserProfile.Current);
        }

        /// <summary>
        /// A request with id 0 looks the same to the view as one to Captura.
        /// </summary>
        public ActionResult CapturaPorId(uint id)
        {
            ViewBag.Precargar = id;
            return View("Captura", UserProfile.Current);
        }

        public ActionResult Rastreo()
        {
            return View("Rastreo", UserProfile.Current);
        }

        /// <summary>
        /// Renders the Consultar view and passes the id in ViewBag.Folio.
        /// </summary>
        public ActionResult ConsultarPorId(uint id)
        {
            ViewBag.Folio = id;
            return View("Consultar", UserProfile.Current);
        }
    }
}
