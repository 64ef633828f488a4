/*
 * Renders catalog maintenance pages as MVC views, and each action passes the value of
 * UserProfile.Current as the model. Most actions pass only the model, so MVC's naming convention
 * picks the view with the action's name. There are two shared views. PoliticasCredito is reached
 * from three actions that put different letters in ViewBag.Tipo. Clientes is reached from two
 * actions that set ViewBag.Mayoreo to false or true. No action reads request input, and ViewBag is
 * the only per-request state set here.
 */
using System.Web;
using System.Web.Mvc;
using Telnotra.Security;
using Nyx.Models;

namespace Nyx.Controllers
{
    /// <summary>
    /// The attribute sits on the class, so it covers every action below, unlike
    /// ContabilidadController, which has none.
    /// </summary>
    [TelnotraAuthorize]
    public class CatalogosController : Controller
    {
        /// <summary>
        /// With no view name given, MVC looks for a view named Paises; the same convention applies
        /// to each action that passes only the model.
        /// </summary>
        public ActionResult Paises()
        {
            return View(UserProfile.Current);
        }
        public ActionResult Estados()
        {
            return View(UserProfile.Current);
        }
        public ActionResult Ciudades()
        {
            return View(UserProfile.Current);
        }
        public ActionResult Regiones()
        {
            return View(UserProfile.Current);
        }
        public ActionResult Sucursales()
        {
            return View(UserProfile.Current);
        }
        public ActionResult Marcas()
        {
            return View(UserProfile.Current);
        }
        public ActionResult Caracteristicas()
        {
            return View(UserProfile.Current);
        }
        public ActionResult Lineas()
        {
            return View(UserProfile.Current);
        }
        public ActionResult Extensiones()
        {
            return View(UserProfile.Current);
        }
        public ActionResult Articulos()
        {
            return View(UserProfile.Current);
        }
        public ActionResult Precios()
        {
            return View(UserProfile.Current);
        }
        public ActionResult Fletes()
        {
            return View(UserProfile.Current);
        }
        public ActionResult Exportar()
        {
            return View(UserProfile.Current);
        }
        public ActionResult Proveedores()
        {
            return View(UserProfile.Current);
        }
        public ActionResult Plazos()
        {
            return View(UserProfile.Current);
        }
        public ActionResult Periodos()
        {
            return View(UserProfile.Current);
        }
        public ActionResult FormasCredito()
        {
            return View(UserProfile.Current);
        }
        /// <summary>
        /// PoliticasCompra, PoliticasMenudeo and PoliticasMayoreo all render PoliticasCredito, and
        /// the view can tell them apart only by the letter in ViewBag.Tipo: "P", "V" or "C". A new
        /// policy page of this kind needs its own letter that the view handles.
        /// </summary>
        public ActionResult PoliticasCompra()
        {
            ViewBag.Tipo = "P";
            return View("PoliticasCredito", UserProfile.Current);
        }
        public ActionResult PoliticasMenudeo()
        {
            ViewBag.Tipo = "V";
            return View("PoliticasCredito", UserProfile.Current);
        }
        public ActionResult PoliticasMayoreo()
        {
            ViewBag.Tipo = "C";
            return View("PoliticasCredito", UserProfile.Current);
        }
        public ActionResult RazonesSociales()
        {
            return View(UserProfile.Current);
        }
        /// <summary>
        /// ViewBag.Mayoreo is set to false explicitly so the shared Clientes view always finds a
        /// value, whether it is reached from this action or from ClientesMayoreo.
        /// </summary>
        public ActionResult Clientes()
        {
            ViewBag.Mayoreo = false;
            return View(UserProfile.Current);
        }
        /// <summary>
        /// The view name is given because the action name differs from the Clientes view it shares.
        /// </summary>
        public ActionResult ClientesMayoreo()
        {
            ViewBag.Mayoreo = true;
            return View("Clientes", UserProfile.Current);
        }
        public ActionResult Descuentos()
        {
            return View(UserProfile.Current);
        }
        public ActionResult CodigosPostales()
        {
            return View(UserProfile.Current);
        }
        public ActionResult Zonas()
        {
            return View(UserProfile.Current);
        }
        public ActionResult Vehiculos()
        {
            return View(UserProfile.Current);
        }
        public ActionResult Puestos()
        {
            return View(UserProfile.Current);
        }
        public ActionResult Departamentos()
        {
            return View(UserProfile.Current);
        }
        public ActionResult Personal()
        {
            return View(UserProfile.Current);
        }
        public ActionResult MetodosPago()
        {
            return View(UserProfile.Current);
        }
        /// <summary>
        /// Like most actions in this class, Bancos relies on a view of the same name existing, or
        /// rendering fails at request time.
        /// </summary>
        public ActionResult Bancos()
        {
            return View(UserProfile.Current);
        }
    }
}
