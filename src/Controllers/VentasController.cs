/*
 * Actions that drive the sales screens: each one fills the ViewBag and renders a shared view with
 * the current user's profile, or returns a TicketResult for a payment. Retail, wholesale and
 * layaway capture all use the "Captura" view and differ only in ViewBag.Tipo. Each parameterless
 * action sets ViewBag.Precargar to 0, while its "Id" variant passes the route id through, so the
 * same view serves both cases.
 */
using Nyx.Controllers.Results;
using Nyx.DataLibrary;
using Nyx.Entities;
using Nyx.Models;
using System.Web;
using System.Web.Mvc;
using Telnotra.Security;

namespace Nyx.Controllers
{
    /// <summary>
    /// Every action here requires the Telnotra authorization filter; the class-level attribute
    /// covers them all.
    /// </summary>
    [TelnotraAuthorize]
    public class VentasController : Controller
    {

        /// <summary>
        /// Opens an existing sale in the capture view without the caller knowing its type. The type
        /// is read from the stored sale and the id is always passed through as the preload value.
        /// </summary>
        public ActionResult Documento(uint id)
        {
            Venta venta = BMVentas.ObtenerVenta(id);
            // If no sale is found for the id, ObtenerVenta's null result makes this fall back to
            // MENUDEO. The view is still rendered with that id set to preload.
            ViewBag.Tipo = venta?.Tipo??TipoVenta.MENUDEO;
            ViewBag.Precargar = id;
            return View("Captura", UserProfile.Current);
        }

        public ActionResult Menudeo()
        {
            ViewBag.Tipo = TipoVenta.MENUDEO;
            ViewBag.Precargar = 0;
            return View("Captura", UserProfile.Current);
        }

        public ActionResult MenudeoId(uint id)
        {
            ViewBag.Tipo = TipoVenta.MENUDEO;
            ViewBag.Precargar = id;
            return View("Captura", UserProfile.Current);
        }

        public ActionResult Mayoreo()
        {
            ViewBag.Tipo = TipoVenta.MAYOREO;
            ViewBag.Precargar = 0;
            return View("Captura", UserProfile.Current);
        }

        public ActionResult MayoreoId(uint id)
        {
            ViewBag.Tipo = TipoVenta.MAYOREO;
            ViewBag.Precargar = id;
            return View("Captura", UserProfile.Current);
        }

        public ActionResult Apartado()
        {
            ViewBag.Tipo = TipoVenta.APARTADO;
            ViewBag.Precargar = 0;
            return View("Captura", UserProfile.Current);
        }

        public ActionResult ApartadoId(uint id)
        {
            ViewBag.Tipo = TipoVenta.APARTADO;
            ViewBag.Precargar = id;
            return View("Captura", UserProfile.Current);
        }

        /// <summary>
        /// The cancellation screens follow the same Precargar convention but set no ViewBag.Tipo.
        /// CancelarId is the id variant of this action.
        /// </summary>
        public ActionResult Cancelaciones()
        {
            ViewBag.Precargar = 0;
            return View("Cancelaciones", UserProfile.Current);
        }

        public ActionResult CancelacionesDacion()
        {
            ViewBag.Precargar = 0;
            return View("CancelacionesDacion", UserProfile.Current);
        }

        public ActionResult CancelarId(uint id)
        {
            ViewBag.Precargar = id;
            return View("Cancelaciones", UserProfile.Current);
        }

        /// <summary>
        /// The monitor view gets only the profile and sets no ViewBag values.
        /// </summary>
        public ActionResult Monitor()
        {
            return View(UserProfile.Current);
        }

        /// <summary>
        /// The four ticket actions differ only in the TipoTicket they pass with the payment id. The
        /// id is a payment id, not a sale id.
        /// </summary>
        public ActionResult Ticket(uint idPago)
        {
            ViewBag.IdPago = idPago;
            return new TicketResult(idPago, TicketResult.TipoTicket.VENTA);
        }

        public ActionResult TicketAbonoApartado(uint idPago)
        {
            ViewBag.IdPago = idPago;
            return new TicketResult(idPago, TicketResult.TipoTicket.APARTADO);
        }

        public ActionResult TicketComision(uint idPago)
        {
            ViewBag.IdPago = idPago;
            return new TicketResult(idPago, TicketResult.TipoTicket.COMISION);
        }

        public ActionResult TicketUltracredito(uint idPago)
        {
            ViewBag.IdPago = idPago;
            return new TicketResult(idPago, TicketResult.TipoTicket.ULTRACREDITO);
        }

        public ActionResult Rastreo()
        {
            ViewBag.Precargar = 0;
            return View("Rastreo", UserProfile.Current);
        }

        public ActionResult RastreoId(uint id)
        {
            ViewBag.Precargar = id;
            return View("Rastreo", UserProfile.Current);
        }

        /// <summary>
        /// Unlike the other screens, the credit notes view has no id-taking variant here, so it is
        /// always opened with Precargar set to 0.
        /// </summary>
        public ActionResult NotasCredito()
        {
            ViewBag.Precargar = 0;
            return View("NotasCredito", UserProfile.Current);
        }
        
    }
}
