/*
 * Renders warehouse pages as MVC views, and every action passes the value of UserProfile.Current
 * as the view model. Entradas and Salidas render the same Movimientos view and differ only in the
 * TipoMovimiento value they put in ViewBag.Tipo. The other actions take no input and set no
 * ViewBag data.
 */
using Nyx.Entities;
using Nyx.Models;
using System.Web;
using System.Web.Mvc;
using Telnotra.Security;

namespace Nyx.Controllers
{
    [TelnotraAuthorize]
    public class AlmacenesController : Controller
    {
        public ActionResult Entradas()
        {
            // ViewBag.Tipo is the only thing that tells this action apart from Salidas, because
            // both render Movimientos.
            ViewBag.Tipo = TipoMovimiento.Entrada;
            return View("Movimientos", UserProfile.Current);
        }

        public ActionResult Salidas()
        {
            ViewBag.Tipo = TipoMovimiento.Salida;
            return View("Movimientos", UserProfile.Current);
        }

        public ActionResult Peticiones()
        {
            return View("Peticiones", UserProfile.Current);
        }

        public ActionResult PeticionesEspeciales()
        {
            return View("PeticionesEspeciales", UserProfile.Current);
        }

        public ActionResult AdminPeticiones()
        {
            return View("AdminPeticiones", UserProfile.Current);
        }

        public ActionResult Ajustes()
        {
            return View("Ajustes", UserProfile.Current);
        }

        /// <summary>
        /// No view name is given here, so MVC's convention picks the view named after the action,
        /// Seguimiento.
        /// </summary>
        public ActionResult Seguimiento()
        {
            return View(UserProfile.Current);
        }
    }
}
