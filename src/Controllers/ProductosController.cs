/*
 * Renders the Articulos view with the current user's profile. Articulos passes ViewBag.IdArticulo
 * as 0; Detalle passes the given article id.
 */
using System.Web.Mvc;
using Nyx.Models;

namespace Nyx.Controllers
{
    [Zeion.Security.ZeionAuthorize]
    public class ProductosController : Controller
    {
        public ActionResult Articulos()
        {
            ViewBag.IdArticulo = 0;
            return View(UserProfile.Current);
        }

        public ActionResult Detalle(uint id)
        {
            ViewBag.IdArticulo = id;
            // The view is named explicitly, so Detalle reuses the Articulos view and does not look
            // for a Detalle view.
            return View("Articulos", UserProfile.Current);
        }
    }
}
