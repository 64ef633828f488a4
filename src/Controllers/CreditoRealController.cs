/*
 * Renders the pages of the CreditoReal section as MVC views, and every action passes the value of
 * UserProfile.Current as the model. Facturados and Recibidos share the Documentos view and differ
 * only by ViewBag.Tipo, 1 or 2. Rastreo and RastreoId share the Rastreo view, and RastreoId also
 * passes a request id through ViewBag.Solicitud.
 */
using Nyx.Models;
using System.Web;
using System.Web.Mvc;
using Telnotra.Security;

namespace Nyx.Controllers
{
    [TelnotraAuthorize]
    public class CreditoRealController : Controller
    {
        /// <summary>
        /// ViewBag.Tipo is 1 here and 2 in Recibidos, and that value is the only thing the shared
        /// Documentos view gets to tell the two apart.
        /// </summary>
        public ActionResult Facturados()
        {
            ViewBag.Tipo = 1;
            return View("Documentos", UserProfile.Current);
        }

        public ActionResult Recibidos()
        {
            ViewBag.Tipo = 2;
            return View("Documentos", UserProfile.Current);
        }

        /// <summary>
        /// This action and Cesiones also set Tipo to 1, but each renders its own view.
        /// </summary>
        public ActionResult Contrarecibos()
        {
            ViewBag.Tipo = 1;
            return View(UserProfile.Current);
        }

        public ActionResult Cesiones()
        {
            ViewBag.Tipo = 1;
            return View(UserProfile.Current);
        }

        public ActionResult Interfaz()
        {
            return View(UserProfile.Current);
        }

        public ActionResult SaldosAFavor()
        {
            return View(UserProfile.Current);
        }

        public ActionResult CargaParcialidades()
        {
            return View(UserProfile.Current);
        }

        public ActionResult Archivo()
        {
            return View(UserProfile.Current);
        }

        /// <summary>
        /// An empty Solicitud gives the Rastreo view a non-null value when no id is supplied.
        /// </summary>
        public ActionResult Rastreo()
        {
            ViewBag.Solicitud = string.Empty;
            return View(UserProfile.Current);
        }

        /// <summary>
        /// The id comes from MVC model binding. If the request carries no id, the string is null,
        /// not empty, unlike what Rastreo sets.
        /// </summary>
        public ActionResult RastreoId(string id)
        {
            ViewBag.Solicitud = id;
            return View("Rastreo", UserProfile.Current);
        }
    }
}
