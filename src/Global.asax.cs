/*
 * Configures the web application once at start-up. It registers areas, then Web API, then MVC's
 * global filters, then MVC routes. Finally it replaces MVC's default model binder.
 */
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Routing;
using Nyx.Filters;

namespace Nyx
{
    public class MvcApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            AreaRegistration.RegisterAllAreas();
            GlobalConfiguration.Configure(WebApiConfig.Register);
            FilterConfig.RegisterGlobalFilters(GlobalFilters.Filters);
            RouteConfig.RegisterRoutes(RouteTable.Routes);
            // Every MVC action model now binds through EnumFlagTypeModelBinder. Web API
            // controllers keep their own binding, since this registry belongs to System.Web.Mvc.
            ModelBinders.Binders.DefaultBinder = new EnumFlagTypeModelBinder();
        }
    }
}
