/*
 * Routes Web API requests as api/controller/action/id, with id optional, so the action is chosen
 * by its name in the URL.
 */
using System.Web.Http;

namespace Nyx
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{action}/{id}",
                defaults: new { id = RouteParameter.Optional });
        }
    }
}
