/*
 * Checks the home controller in three ways: its controller-level authorize filter sends anonymous
 * requests to the sign-in page, its screens carry the signed-in user's profile, and its menu has a
 * model only after sign-in.
 */
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Nyx.Controllers;
using Nyx.Models;
using Xunit;

namespace Nyx.Tests
{
    public class HomeControllerTests
    {
        /// <summary>
        /// Runs every AuthorizeAttribute on HomeController by hand against the current request and
        /// returns the result they set. A null result means the request is let through.
        /// </summary>
        static ActionResult Authorize(string action)
        {
            var controller = new HomeController();
            var descriptor = new ReflectedControllerDescriptor(typeof(HomeController));
            var context = new AuthorizationContext(new ControllerContext(new HttpContextWrapper(HttpContext.Current), new RouteData(), controller),
                descriptor.FindAction(new ControllerContext(), action));
            // Only attributes on the controller class are read here, so an attribute placed on an
            // action would not be checked.
            foreach (var filter in descriptor.GetCustomAttributes(typeof(AuthorizeAttribute), true).Cast<AuthorizeAttribute>())
                filter.OnAuthorization(context);
            return context.Result;
        }

        [Fact]
        public void Anonymous_GoesToTheSignInPage()
        {
            Web.Request("http://localhost/Home/Index");
            var result = Assert.IsType<RedirectResult>(Authorize("Index"));
            // The redirect goes to Login.html and carries a ReturnUrl parameter.
            Assert.StartsWith("/Login.html?ReturnUrl=", result.Url);
            Web.SignIn();
            Assert.Null(Authorize("Index"));
        }

        [Fact]
        public void HomeScreens_ShowTheSignedInUser()
        {
            var login = Web.NuevoEmpleado();
            Web.SignIn(login);
            var home = new HomeController();
            foreach (var result in new[] { home.Index(), home.Dashboard(), home.Password() })
                Assert.Equal(login, Assert.IsType<UserProfile>(((ViewResult)result).Model).NickName);
            Assert.IsType<ViewResult>(home.About());
            Assert.IsType<ViewResult>(home.Contact());
        }

        [Fact]
        public void Menu_ListsTheScreensForThePassport()
        {
            Web.SignIn();
            var home = new HomeController();
            var menu = Assert.IsType<UserMenu>(((ViewResult)home.Menu()).Model);
            Assert.Contains(menu.Opciones, o => o.Url == "~/Catalogos/Paises");
            // Home and Images entries are left out of the menu.
            Assert.DoesNotContain(menu.Opciones, o => o.Modulo == "Home" || o.Modulo == "Images");
            Assert.Equal(menu.Opciones.Count, ((UserMenu)((ViewResult)home.MenuContent()).Model).Opciones.Count);
        }

        [Fact]
        public void Menu_WithoutPassport_HasNoModel()
        {
            Web.Request();
            // With a request but no sign-in, Menu still returns a view, but one without a model.
            Assert.Null(((ViewResult)new HomeController().Menu()).Model);
        }
    }
}
