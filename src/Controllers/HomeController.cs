/*
 * Serves the application's shell pages. Most actions render a view with the current user's profile
 * as the model; About and Contact pass no model. Menu and MenuContent follow the same steps: fetch
 * the current passport, and build a UserMenu only if model state is valid and a passport exists.
 * In every other case the view gets a null model. Any exception is recorded in model state and
 * logged, so the view still renders.
 */
using System;
using System.Data.SqlClient;
using System.Security.Claims;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;
using Nyx.Models;

using Nyx.Filters;
using Nyx.Entities.Common;
using Nyx.DataLibrary.Common;
using Zeion.Connect;
using Zeion.Security;
using Zeion.Log;

namespace Nyx.Controllers
{
    [Zeion.Security.ZeionAuthorize]
    [InitializeSimpleMembership]
    public class HomeController : Controller
    {
        public ActionResult Index()
        {
            ViewBag.Message = "Home";

            return View(UserProfile.Current);
        }

        //Muestra el menú
        public ActionResult Menu()
        {
            UserMenu menu = null;

            try
            {
                // The explicit cast throws if the current passport is not a ZConnectPassport. That
                // exception is handled by the catch below like any other.
                ZConnectPassport passport = (ZConnectPassport)ZeionMembershipManager.GetCurrentPassport();
                // A null passport raises no error here; the view simply receives a null menu.
                if (ModelState.IsValid && passport != null)
                {
                    menu = new UserMenu(passport);
                }
            }
            catch (Exception ex)
            {
                // The empty key attaches the message as a model-level error, not to a specific
                // property.
                ModelState.AddModelError("", ex.Message);
                LogManager.AsyncLog(ex);
            }

            return View(menu);
        }

        //Muestra el contenido de la aplicación
        public ActionResult MenuContent()
        {
            UserMenu menu = null;

            try
            {
                // Same steps as Menu. Only the rendered view differs, because View(menu) picks the
                // view by action name.
                ZConnectPassport passport = (ZConnectPassport)ZeionMembershipManager.GetCurrentPassport();
                if (ModelState.IsValid && passport != null)
                {
                    menu = new UserMenu(passport);
                }
            }
            catch (Exception ex)
            {
                ModelState.AddModelError("", ex.Message);
                LogManager.AsyncLog(ex);
            }

            return View(menu);
        }

        public ActionResult Dashboard()
        {
            ViewBag.Message = "Bienvenido";

            return View(UserProfile.Current);
        }

        public ActionResult Password()
        {
            return View(UserProfile.Current);
        }

        public ActionResult About()
        {
            ViewBag.Message = "Your app description page.";

            return View();
        }

        public ActionResult Contact()
        {
            ViewBag.Message = "Your contact page.";

            return View();
        }
    }
}
