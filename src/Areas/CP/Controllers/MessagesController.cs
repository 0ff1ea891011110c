/*
 * Answers GET requests for the CP area's messages index by rendering a view without a model.
 */
using System;
using System.Web;
using System.Web.Mvc;
using tormeRia.Models;
namespace tormeRia.Areas.CP.Controllers
{
    public class MessagesController : Controller
    {
        // GET: CP/Messages
        public ActionResult Index()
        {
            // With no view name given, MVC looks up the view named after this action, Index.
            return View();
        }
    }
}
