/*
 * Adds MVC's error-handling filter to every controller action.
 */
using System.Web.Mvc;

namespace Nyx
{
    public static class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
        }
    }
}
