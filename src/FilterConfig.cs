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
        }
    }
}
