/*
 * Checks the MVC catalogue screens. Every listed action, run for a freshly created and signed-in
 * employee, must return a view whose model is that user's profile. The wholesale-customer and
 * policy actions must reuse one shared view, and each variant is told apart by a ViewBag flag or
 * kind letter.
 */
using System;
using System.Web.Mvc;
using Nyx.Controllers;
using Nyx.Models;
using Xunit;

namespace Nyx.Tests
{
    public class CatalogosControllerTests
    {
        [Fact]
        public void CatalogueScreens_ShowTheSignedInUser()
        {
            var login = Web.NuevoEmpleado();
            Web.SignIn(login);
            var c = new CatalogosController();
            // Each action is called once on the same controller. The cast to ViewResult fails the
            // test if any of them returns another kind of result.
            foreach (var result in new[] { c.Paises(), c.Estados(), c.Ciudades(), c.Regiones(), c.Sucursales(), c.Departamentos(),
                c.Puestos(), c.Personal(), c.Marcas(), c.Caracteristicas(), c.Lineas(), c.Extensiones(), c.Articulos(), c.Precios(),
                c.Fletes(), c.Exportar(), c.RazonesSociales(), c.Clientes(), c.Proveedores(), c.Plazos(), c.Periodos(), c.FormasCredito(), c.Descuentos(), c.CodigosPostales(), c.Zonas(), c.Vehiculos(),
                c.MetodosPago(), c.Bancos() })
                Assert.Equal(login, Assert.IsType<UserProfile>(((ViewResult)result).Model).NickName);
        }

        [Fact]
        public void ClientesMayoreo_SharesTheCustomersScreen()
        {
            Web.SignIn();
            var c = new CatalogosController();
            var mayoreo = (ViewResult)c.ClientesMayoreo();
            Assert.Equal("Clientes", mayoreo.ViewName);
            Assert.True((bool)mayoreo.ViewBag.Mayoreo);
            Assert.False((bool)((ViewResult)c.Clientes()).ViewBag.Mayoreo);
        }

        [Fact]
        public void PoliticasScreens_ShareOneViewWithTheirKind()
        {
            Web.SignIn();
            // abrir builds a new controller for every call, so no ViewBag value can carry over
            // from one action to the next.
            Func<Func<CatalogosController, ActionResult>, ViewResult> abrir = accion => (ViewResult)accion(new CatalogosController());
            Assert.Equal("PoliticasCredito", abrir(c => c.PoliticasCompra()).ViewName);
            Assert.Equal("P", (string)abrir(c => c.PoliticasCompra()).ViewBag.Tipo);
            Assert.Equal("V", (string)abrir(c => c.PoliticasMenudeo()).ViewBag.Tipo);
            Assert.Equal("C", (string)abrir(c => c.PoliticasMayoreo()).ViewBag.Tipo);
        }
    }
}
