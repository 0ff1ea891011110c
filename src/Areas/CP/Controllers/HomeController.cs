/*
 * Serves the admin area's landing and dashboard pages, sends admin messages to authors, marks FAQs
 * as read, and signs users out. Every action works through the inherited db context, and send also
 * uses the inherited dt value and SendNotification helper. Authors with is_delete true are left
 * out of both the dashboard figures and the message fan-out. The result text for send travels in
 * TempData across a redirect.
 */
using tormeRia.Models;
using System;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Mvc;
namespace tormeRia.Areas.CP.Controllers
{
    public class HomeController : BaseController
    {
        #region - Methods -
        public ActionResult Index()
        {
            return View();
        }
        /// <summary>
        /// For each table this fills a total and the seven newest rows, highest id first. Authors,
        /// books and orders leave out soft-deleted rows. FAQs have no delete filter and are limited
        /// to rows with an auther_id.
        /// </summary>
        public ActionResult dashboard()
        {
            ViewBag.users = db.authers.Where(w => w.is_delete == false).Count();
            ViewBag.books = db.book.Where(w => w.is_delete == false).Count();
            ViewBag.orders = db.Orders.Where(w => w.is_delete == false).Count();
            ViewBag.faqs = db.FAQs.Where(w => w.auther_id != null).Count();
            ViewBag.last_users = db.authers.Where(w => w.is_delete == false).OrderByDescending(w => w.id).Take(7).ToList();
            ViewBag.last_books = db.book.Where(w => w.is_delete == false).OrderByDescending(w => w.id).Take(7).ToList();
            ViewBag.last_orders = db.Orders.Where(w => w.is_delete == false).OrderByDescending(w => w.id).Take(7).ToList();
            ViewBag.last_faqs = db.FAQs.Where(w => w.auther_id != null).OrderByDescending(w => w.id).Take(7).ToList();

            return View();
        }
        /// <summary>
        /// Used by SignOut to clear the OWIN cookie identity of the current request.
        /// </summary>
        private Microsoft.Owin.Security.IAuthenticationManager AuthenticationManager
        {
            get
            {
                return HttpContext.GetOwinContext().Authentication;
            }
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult send(int[] auth, string message, string title)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    // A null auth makes Count() throw ArgumentNullException, which the matching
                    // catch reports as missing fields. An empty array sends nothing but still
                    // reports success.
                    if (auth.Count() > 0)
                    {
                        foreach (int id in auth)
                        {
                            if (id == 0)
                            {
                                foreach (var auther in db.authers.Where(a => a.is_delete == false).ToList())
                                {
                                    // Each recipient gets a stored Messages row of type 1, a push
                                    // through SendNotification (device type falls back to "ios"
                                    // when it is null), and a Notifications row with action
                                    // "general" whose action_id is the author's own id.
                                    Messages msg = new Messages();
                                    msg.date = dt;
                                    msg.title = title;
                                    msg.message = message;
                                    msg.auther_id = auther.id;
                                    msg.type = 1;
                                    msg.deleted = false;
                                    db.Messages.Add(msg);
                                    SendNotification(auther.id, auther.fcm_token, auther.device_type == null ? "ios" : auther.device_type, "general", auther.id.ToString(), title, message, "");

                                    Notifications model = new Notifications();
                                    model.action = "general";
                                    model.action_id = auther.id;
                                    model.auther_id = auther.id;
                                    model.message = message;
                                    model.is_read = false;

                                    model.price = 0.0;
                                    model.sku = "";
                                    model.is_delete = false;
                                    model.title = title;
                                    model.order_number = "";
                                    model.date = dt;
                                    db.Notifications.Add(model);
                                    // Saving once per recipient keeps the rows already saved for
                                    // earlier authors if a later one fails, while the catch-all
                                    // still reports an error.
                                    db.SaveChanges();
                                }
                            }
                            else
                            {
                                foreach (var auther in db.authers.Where(a => a.is_delete == false && a.id == id).ToList())
                                {
                                    Messages msg = new Messages();
                                    msg.date = dt;
                                    msg.title = title;
                                    msg.message = message;
                                    msg.auther_id = auther.id;
                                    msg.type = 1;
                                    msg.deleted = false;
                                    db.Messages.Add(msg);
                                    SendNotification(auther.id, auther.fcm_token, auther.device_type == null ? "ios" : auther.device_type, "general", auther.id.ToString(), title, message, "");

                                    Notifications model = new Notifications();
                                    model.action = "general";
                                    model.action_id = auther.id;
                                    model.auther_id = auther.id;
                                    model.message = message;
                                    model.is_read = false;

                                    model.price = 0.0;
                                    model.sku = "";
                                    model.is_delete = false;
                                    model.title = title;
                                    model.order_number = "";
                                    model.date = dt;
                                    db.Notifications.Add(model);
                                    db.SaveChanges();
                                }
                            }
                        }
                    }
                    db.SaveChanges();
                    TempData["msg"] = "s: Send Successfully";
                }
                else
                {
                    TempData["msg"] = "e: Please Enter All Fields";
                    // An invalid model renders Index directly instead of redirecting, so the
                    // TempData text is available to this same response.
                    return View("Index");
                }

            }
            catch (ArgumentNullException)
            {
                TempData["msg"] = "e: Please Enter All Fields";
            }
            catch
            {
                TempData["msg"] = "e: Error Occurs";
            }
            // Returns to the page that posted the form, or to this one without a Referer header.
            if (Request.UrlReferrer != null)
            {
                return Redirect(Request.UrlReferrer.ToString());
            }
            return RedirectToAction("Index", "Home");
        }
        [HttpGet]
        public void badge()
        {
            // Every unread FAQ is flagged as read and all of them are saved in one SaveChanges.
            // The void action returns an empty body, so the database change is its only effect.
            var data = db.FAQs.Where(e => e.is_read == false).ToList();
            if (data != null)
            {
                foreach (var i in data)
                {
                    i.is_read = true;
                    db.Entry(i).State = System.Data.Entity.EntityState.Modified;
                }
            }
            db.SaveChanges();
        }
        public ActionResult SignOut()
        {
            // Both calls are needed: FormsAuthentication removes the forms ticket, and the OWIN
            // call removes the "ApplicationCookie" identity.
            System.Web.Security.FormsAuthentication.SignOut();
            AuthenticationManager.SignOut("ApplicationCookie");
            return Redirect("/Account/Login");
        }
        public ActionResult NotFound()
        {
            // The NotFound view is still rendered, but the response carries a 404 status.
            Response.StatusCode = 404;
            return View();
        }
        #endregion
    }
}
