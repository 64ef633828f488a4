/*
 * Serves two dialog views, each rendered with the current user's profile as its model, under the
 * ZeionAuthorize attribute.
 */
using System.Web;
using System.Web.Mvc;
using Nyx.Models;

namespace Nyx.Controllers
{
    [Zeion.Security.ZeionAuthorize]
    public class DialogsController : Controller
    {
        public ActionResult Dialog1()
        {
            return View(UserProfile.Current);
        }

        public ActionResult CambioPrecios()
        {
            return View(UserProfile.Current);
        }
    }
}
