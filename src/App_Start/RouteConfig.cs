using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace Nyx
{
    public static class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            routes.MapRoute(
                name: "Default",
                url: "{controller}/{action}/{id}",
                defaults: new { controller = "Home", action = "Index", id = UrlParameter.Optional }).RouteHandler = new FinMvc();
        }

        /// <summary>
        /// Runs the MVC actions with Response.End() as ASP.NET does for an MVC (asynchronous) handler: it sends what was written
        /// and ends the request, and the action goes on (what it writes after is dropped). Mono aborts the thread there instead.
        /// </summary>
        class FinMvc : IRouteHandler
        {
            public IHttpHandler GetHttpHandler(RequestContext contexto)
            {
                return new MvcHandler(new RequestContext(new Contexto(HttpContext.Current), contexto.RouteData));
            }

            class Contexto : HttpContextWrapper
            {
                readonly HttpResponseBase respuesta;

                public Contexto(HttpContext c) : base(c) { respuesta = new Respuesta(c); }

                public override HttpResponseBase Response { get { return respuesta; } }
            }

            class Respuesta : HttpResponseWrapper
            {
                readonly HttpContext c;

                public Respuesta(HttpContext c) : base(c.Response) { this.c = c; }

                public override void End()
                {
                    c.Response.Flush();
                    c.Response.SuppressContent = true;
                    c.ApplicationInstance.CompleteRequest();
                }
            }
        }
    }
}
