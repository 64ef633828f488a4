/*
 * Serves the Sedes page of human resources with the current user's profile as its model.
 */
namespace Nyx.Controllers
{
    using System.Web;
    using System.Web.Mvc;
    using Nyx.Entities;
    using Nyx.Models;

    [Zeion.Security.ZeionAuthorizeAttribute]
    public class RecursosHumanosController : Controller
    {
        public ActionResult Sedes()
        {
            return View("Sedes", UserProfile.Current);
        }

    }
}
