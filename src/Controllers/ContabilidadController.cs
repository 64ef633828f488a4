using System.Web;
using System.Web.Mvc;

namespace Nyx.Controllers
{
    /// <summary>
    /// Unlike the other controllers, this one has no TelnotraAuthorize attribute, and its view gets
    /// no model.
    /// </summary>
    public class ContabilidadController : Controller
    {
        public ActionResult VerCompras()
        {
            return View();
        }
    }
}
