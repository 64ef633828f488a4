/*
 * Serves the deliveries page with the current user's profile as the model, and sets ViewBag.Tipo
 * to TipoMovimiento.Salida.
 */
namespace Nyx.Controllers
{
    using System.Web;
    using System.Web.Mvc;
    using Nyx.Entities;
    using Nyx.Models;

    [Zeion.Security.ZeionAuthorizeAttribute]
    public class DistribucionController : Controller
    {

        #region Actions

        public ActionResult Entregas()
        {
            ViewBag.Tipo = TipoMovimiento.Salida;
            return View("Entregas", UserProfile.Current);
        }

        #endregion
		

    }
}
