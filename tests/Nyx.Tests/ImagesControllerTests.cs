/*
 * Serves profile pictures through ImagesController without a web server. Sitio and Servidor give
 * the controller a request whose MapPath resolves ~/ to the site folder, Archivo executes the
 * result and checks that a JPEG was written, and ConFotos places temporary picture files for the
 * length of a test. The tests check which file is chosen: the user's own picture, its thumbnail or
 * the default placeholder.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Nyx.Controllers;
using Nyx.DataLibrary;
using Xunit;

namespace Nyx.Tests
{
    public class ImagesControllerTests
    {
        /// <summary>The site folder (src/), where ~/ maps when the program is served.</summary>
        static readonly string Raiz = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../src/"));

        /// <summary>The current request, mapping ~/ to the site folder and keeping what is written.</summary>
        class Sitio : Web.Sitio
        {
            /// <summary>
            /// A new Servidor on every access is enough, since it keeps no state.
            /// </summary>
            public override HttpServerUtilityBase Server { get { return new Servidor(); } }
        }

        class Servidor : HttpServerUtilityBase
        {
            /// <summary>
            /// For example, ~/Images/profiles/x.jpg maps to Raiz + Images/profiles/x.jpg.
            /// </summary>
            public override string MapPath(string path) { return Raiz + path.TrimStart('~', '/'); }
        }

        static ImagesController Controller()
        {
            var controller = new ImagesController();
            // Without this context the controller would have no Server or Response for the result
            // to use.
            controller.ControllerContext = new ControllerContext(new Sitio(), new RouteData(), controller);
            return controller;
        }

        /// <summary>The file the result serves, after serving it (as a JPEG).</summary>
        static string Archivo(ImagesController controller, ActionResult result)
        {
            result.ExecuteResult(controller.ControllerContext);
            var respuesta = controller.ControllerContext.HttpContext.Response;
            Assert.Equal("image/jpeg", respuesta.ContentType);
            // A non-empty stream shows that image bytes were actually written.
            Assert.True(respuesta.OutputStream.Length > 0);
            return Assert.IsType<ImageResult>(result).File;
        }

        static string Avatar() { var c = Controller(); return Archivo(c, c.Avatar()); }
        static string Mini() { var c = Controller(); return Archivo(c, c.Mini()); }
        static string Account(uint id) { var c = Controller(); return Archivo(c, c.Account(id)); }
        static string AccountMini(uint id) { var c = Controller(); return Archivo(c, c.AccountMini(id)); }

        /// <summary>Puts a copy of the placeholder as the picture nombre of profiles/, for the duration of prueba.</summary>
        static void ConFotos(Action prueba, params string[] nombres)
        {
            // File.Copy without overwrite throws if the target exists, so a picture left over from
            // an earlier run fails the test. The finally block deletes the copies even when an
            // assertion fails.
            foreach (var n in nombres) File.Copy(Raiz + "Images/default.jpg", Raiz + "Images/profiles/" + n);
            try { prueba(); }
            finally { foreach (var n in nombres) File.Delete(Raiz + "Images/profiles/" + n); }
        }

        [Fact]
        public void AvatarAndMini_OwnPictureElseThePlaceholder()
        {
            var login = Web.NuevoEmpleado();
            Web.SignIn(login);
            Assert.Equal("profiles/default.jpg", Avatar());
            Assert.Equal("profiles/default.jpg", Mini());
            ConFotos(() =>
            {
                Assert.Equal("profiles/" + login + ".jpg", Avatar());
                Assert.Equal("profiles/" + login + ".jpg", Mini());
            }, login + ".jpg");
            // When a _thumb file also exists, Mini chooses it over the full picture.
            ConFotos(() => Assert.Equal("profiles/" + login + "_thumb.jpg", Mini()), login + ".jpg", login + "_thumb.jpg");
        }

        [Fact]
        public void AccountAndAccountMini_EmployeesPictureElseThePlaceholder()
        {
            var login = Web.NuevoEmpleado();
            Web.SignIn();
            // The picture is found through the new employee's id, not through the signed-in user.
            var id = BMPersonal.ObtenerEmpleadoPorLogin(login).Id;
            Assert.Equal("profiles/default.jpg", Account(id));
            ConFotos(() =>
            {
                Assert.Equal("profiles/" + login + ".jpg", Account(id));
                Assert.Equal("profiles/" + login + ".jpg", AccountMini(id));
            }, login + ".jpg");
            // An id that matches no employee falls back to the placeholder.
            Assert.Equal("profiles/default.jpg", Account(uint.MaxValue));
            Assert.Equal("profiles/default.jpg", AccountMini(uint.MaxValue));
        }

        [Fact]
        public void ImageResult_MissingFile_ServesTheBlankPicture()
        {
            Web.SignIn();
            var c = Controller();
            // A missing file is still served as a JPEG, and File keeps the requested path.
            Assert.Equal("profiles/nadie.jpg", Archivo(c, new ImageResult("profiles/nadie.jpg")));
        }
    }
}
