/*
 * Maps cash-desk routes to views, and each action passes the current user's profile as the model.
 * Some actions share one view and differ only by a ViewBag value, so that view must read ViewBag
 * to tell them apart.
 */
namespace Nyx.Controllers
{
    using System.Web;
    using System.Web.Mvc;
    using Nyx.Entities;
    using Nyx.Models;

    [Zeion.Security.ZeionAuthorizeAttribute]
    public class CajasController : Controller
    {
        public ActionResult Pagos()
        {
            return View("Pagos", UserProfile.Current);
        }
        public ActionResult SaldosAFavor()
        {
            return View("SaldosAFavor", UserProfile.Current);
        }
        public ActionResult Facturacion()
        {
            return View(UserProfile.Current);
        }

        public ActionResult Corte()
        {
            return View(UserProfile.Current);
        }
		
		/// <summary>
		/// Reuses the Corte view. Setting ViewBag.Corteconta to "SI" is its only difference from
		/// Corte.
		/// </summary>
		public ActionResult corteconta(){
			ViewBag.Corteconta = "SI";
            return View("Corte", UserProfile.Current);
		}

        public ActionResult Ultracreditos()
        {
            ViewBag.Tipo = TipoContrarecibo.ContrarecibosReals;
            return View(UserProfile.Current);
        }
		
		/// <summary>
		/// Shares the Ultracreditos view. ViewBag.Tipo is ContrarecibosLogra here instead of
		/// ContrarecibosReals.
		/// </summary>
		public ActionResult CobranzaLogra()
        {
            ViewBag.Tipo = TipoContrarecibo.ContrarecibosLogra;
            return View("Ultracreditos", UserProfile.Current);
        }

    }
}
