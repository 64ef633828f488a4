/*
 * Checks that the MVC ProductosController serves both the catalogue and one article's detail
 * through the Articulos view. ViewBag.IdArticulo is 0 for the catalogue and the article id for the
 * detail, and the model is the signed-in user's profile.
 */
using System.Web.Mvc;
using Nyx.Controllers;
using Nyx.Models;
using Xunit;

namespace Nyx.Tests
{
    public class ProductosControllerTests
    {
        [Fact]
        public void Articulos_CatalogueAndDetail_ShareTheView()
        {
            var login = Web.NuevoEmpleado();
            Web.SignIn(login);
            var catalogo = (ViewResult)new ProductosController().Articulos();
            Assert.Equal(0u, (uint)catalogo.ViewBag.IdArticulo);
            Assert.Equal(login, ((UserProfile)catalogo.Model).NickName);
            var detalle = (ViewResult)new ProductosController().Detalle(42);
            Assert.Equal("Articulos", detalle.ViewName);
            Assert.Equal(42u, (uint)detalle.ViewBag.IdArticulo);
        }
    }
}
