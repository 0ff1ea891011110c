using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace tormeRia
{
    /// <summary>
    /// Registers MVC filters that apply to every controller action in the application.
    /// </summary>
    public class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            // Unhandled action exceptions render the shared error view, but only when custom
            // errors are turned on in configuration.
            filters.Add(new HandleErrorAttribute());
            filters.Add(new RouteNameCaseFilter());
        }
    }

    /// <summary>
    /// Views are found by the route's controller and action values, and file names are case-sensitive on
    /// Linux: a request for "index" must still find Index.cshtml, so the values take the real names.
    /// </summary>
    public class RouteNameCaseFilter : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            filterContext.RouteData.Values["controller"] = filterContext.ActionDescriptor.ControllerDescriptor.ControllerName;
            filterContext.RouteData.Values["action"] = filterContext.Controller.GetType().GetMethods()
                .First(m => string.Equals(m.Name, filterContext.ActionDescriptor.ActionName, StringComparison.OrdinalIgnoreCase)).Name;
        }
    }
}
