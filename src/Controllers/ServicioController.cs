/*
 * Serves the service request, order and follow-up pages, each with the current user's profile as
 * the model.
 */
namespace Nyx.Controllers
{
    using System.Web;
    using System.Web.Mvc;
    using Nyx.Entities;
    using Nyx.Models;

    [Zeion.Security.ZeionAuthorizeAttribute]
    public class ServicioController : Controller
    {


        #region Actions

        public ActionResult Solicitud()
        {
            return View("Solicitud", UserProfile.Current);
        }

        /// <summary>
        /// Client and store orders share the OrdenServicio view. ViewBag.Tipo, 1 here and 2 for
        /// store orders, is the only thing that tells them apart.
        /// </summary>
        public ActionResult OrdenServicioCliente()
        {
            ViewBag.Tipo = 1;
            return View("OrdenServicio", UserProfile.Current);
        }

        public ActionResult OrdenServicioTienda()
        {
            ViewBag.Tipo = 2;
            return View("OrdenServicio", UserProfile.Current);
        }

        public ActionResult Seguimiento()
        {
            return View("Seguimiento", UserProfile.Current);
        }
        #endregion
    }
}
