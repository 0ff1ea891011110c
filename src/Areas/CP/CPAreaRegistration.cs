/*
 * Registers the CP area and a single route under the CP/ prefix that falls back to the Home
 * controller's Index action, with id optional.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace tormeRia.Areas.CP
{
    public class CPAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "CP";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            context.MapRoute(
                "CP_default",
                "CP/{controller}/{action}/{id}",
                new { controller = "Home", action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
