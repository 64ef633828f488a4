using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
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
            config.MessageHandlers.Add(new SinCuerpoEnGet());
        }

        /// <summary>
        /// Under Mono a GET reaches Web API with an empty body of no media type, which the body binding of a
        /// uint[] parameter refuses (415); a GET has no body, so the parameter stays null and the action
        /// reads the id list from the query string itself.
        /// </summary>
        class SinCuerpoEnGet : DelegatingHandler
        {
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                if (request.Method == HttpMethod.Get) request.Content = null;
                return base.SendAsync(request, cancellationToken);
            }
        }
    }
}
