using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Routing;
using Nyx.Controllers.API;
using Nyx.DataLibrary.Common;
using Nyx.Models;
using Telnotra.Security;
using Xunit;

// System.Web swaps the configuration reader that every test needs: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Nyx.Tests
{
    /// <summary>Sets the HttpContext a request of the program would have, and the data the tests need.</summary>
    public static class Web
    {
        public const string Dispositivo = "NYX-DEV-0001";

        // System.Web makes Mono read configuration as a web application's, which fails outside a host:
        // each request puts back the reader of App.config.
        static readonly FieldInfo ConfigSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
        static readonly object AppConfig = ConfigSystem.GetValue(null);

        static Web()
        {
            // The web configuration that System.Web reads for itself (cookies, ...) needs an application root.
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            RuntimeHelpers.RunClassConstructor(typeof(HttpRuntime).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(System.Web.Configuration.WebConfigurationManager).TypeHandle);
            ConfigSystem.SetValue(null, AppConfig);
        }

        /// <summary>A request to url carrying the passport cookie when one is given.</summary>
        public static HttpContext Request(string url = "http://localhost/", string passport = null)
        {
            var uri = new Uri(url);
            var request = new HttpRequest("", uri.GetLeftPart(UriPartial.Path), uri.Query.TrimStart('?'));
            if (passport != null) request.Cookies.Add(new HttpCookie(TelnotraMembershipManager.CookieName, passport));
            HttpContext.Current = new HttpContext(request, new HttpResponse(new StringWriter()));
            ConfigSystem.SetValue(null, AppConfig);
            return HttpContext.Current;
        }

        /// <summary>Runs the INSERT; the new row's id.</summary>
        public static uint Insertar(string sql, object args = null) { return Db.First<uint>(sql + "; SELECT LAST_INSERT_ID()", args); }

        /// <summary>12 random hex characters, for a name or code no other row has.</summary>
        public static string Unico() { return Guid.NewGuid().ToString("N").Substring(0, 12); }

        /// <summary>A random number from 100000 on, for a group or id no other row has.</summary>
        public static uint Aleatorio() { return (uint)new Random(Guid.NewGuid().GetHashCode()).Next(100000, int.MaxValue); }

        /// <summary>A request uploading contenido as the file nombre.</summary>
        public static HttpRequestMessage Subir(string contenido, string nombre)
        {
            return new HttpRequestMessage { Content = new MultipartFormDataContent { { new StringContent(contenido), "archivo", "\"" + nombre + "\"" } } };
        }

        /// <summary>A new employee with a login and password; returns the login (the password is "secreto").</summary>
        public static string NuevoEmpleado(bool externalAccess = false)
        {
            var login = "u" + Unico();
            Db.Execute("INSERT INTO Empleado (Nombre, Login, ExternalAccess, Status) VALUES (@login, @login, @externalAccess, 1)",
                new { login, externalAccess });
            TelnotraMembershipManager.SetPassword(login, "secreto");
            return login;
        }

        /// <summary>Signs a new employee in and leaves the request carrying its passport cookie.</summary>
        public static string SignIn(string login = null)
        {
            login = login ?? NuevoEmpleado();
            Request();
            new AccountController().SignIn(new LoginModel { UserName = login, Password = "secreto", Device = Dispositivo });
            var token = HttpContext.Current.Response.Cookies[TelnotraMembershipManager.CookieName].Value;
            Request("http://localhost/", token);
            return token;
        }

        /// <summary>A response that keeps what is written to it, the file it sends and its last header's value.</summary>
        public class Descarga : HttpResponseBase
        {
            public readonly MemoryStream Salida = new MemoryStream();
            public string Archivo, Encabezado;
            public override string ContentType { get; set; }
            public override Stream OutputStream { get { return Salida; } }
            public override void AddHeader(string name, string value) { Encabezado = value; }
            public override void WriteFile(string filename) { Archivo = filename; }
            public override void Clear() { Salida.SetLength(0); }
            public override void End() { }
        }

        /// <summary>The current request, answered by a Descarga.</summary>
        public class Sitio : HttpContextWrapper
        {
            public readonly Descarga Descarga = new Descarga();
            public Sitio() : base(HttpContext.Current) { }
            public override HttpResponseBase Response { get { return Descarga; } }
        }

        /// <summary>Runs the Web API authorize attribute of the action as the pipeline does; the response it sets, or null.</summary>
        public static HttpResponseMessage Authorize<TController>(string method)
        {
            var config = new HttpConfiguration();
            var controller = new HttpControllerDescriptor(config, typeof(TController).Name, typeof(TController));
            var action = new ReflectedHttpActionDescriptor(controller, typeof(TController).GetMethod(method));
            var context = new HttpActionContext(new HttpControllerContext(config, new HttpRouteData(new HttpRoute()),
                new HttpRequestMessage()) { ControllerDescriptor = controller }, action);
            foreach (var filter in action.GetFilters().Concat(controller.GetFilters()).OfType<AuthorizeAttribute>())
                filter.OnAuthorization(context);
            return context.Response;
        }
    }
}
