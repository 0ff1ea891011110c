/*
 * Admin control-panel actions for the settings table and email templates. GET actions load a
 * record by id and pass it to a view, while POST actions copy posted fields onto the tracked
 * entity, add a Logs row and save. Results reach the view through TempData["msg"], where an "s:"
 * prefix marks success and "e:" an error. Edit, EditTemp and DeleteTemp redirect back to Settings
 * Index, and templates are soft-deleted by setting is_delete instead of being removed.
 */
using tormeRia.Models;
using System;
using System.Linq;
using System.Web.Mvc;

namespace tormeRia.Areas.CP.Controllers
{
    public class SettingsController : BaseController
    {
        // GET: CP/Settings
        public ActionResult Index()
        {
            var a = db.settings.ToList();

            return View(a);
        }

        public ActionResult AddTemp()
        {

  
            return View();
        }
        /// <summary>
        /// Input validation is switched off so the message body may contain HTML markup.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [ValidateInput(false)]

        public ActionResult AddTemp(string name, string subject, string message)
        {
            var c = db.settings.Where(e => e.id == 5).FirstOrDefault().value;
            var s = db.settings.Where(e => e.id == 6).FirstOrDefault().value;

            EmailTemplate a = new EmailTemplate();
            a.name = name;
            a.msg = message;
            a.title = subject;
            // A new template is stored with type 0 and is_delete false.
            a.type = 0;
            a.is_delete = false;
            db.EmailTemplate.Add(a);
            // The template is committed before the log row is added, so a failure in the second
            // SaveChanges still leaves the template saved.
            db.SaveChanges();




            db.Logs.Add(new Logs() { AdminID = AdminId, TableName = "Email Templates", Action = "Add", TransitionAt = dt, IP = ipAddress });
            db.SaveChanges();
            TempData["msg"] = "s: Added Successfuly";
            // The AddTemp view is rendered directly rather than redirected to, so the message
            // shows on the same form.
            return View("AddTemp");
        }
        public ActionResult Edit(int id)
        {
            // An unknown id gives null, which is passed to the view as the model.
            var a = db.settings.Where(w => w.id == id).FirstOrDefault();

            return View(a);
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit(settings s)
        {
            try
            {
                var a = db.settings.Where(x => x.id == s.id).FirstOrDefault();
                if (a != null)
                {
                    a.text = s.text;

                    a.value = s.value;
                }
                else { TempData["msg"] = "e: Error Data"; return RedirectToAction("index", "Settings"); }

                // The field edits and the log row go out in one SaveChanges, because a is tracked
                // by the context.
                db.Logs.Add(new Logs() { AdminID = AdminId, TableName = "Settings", Action = "Edit", TransitionAt = dt, IP = ipAddress });
                db.SaveChanges();
                TempData["msg"] = "s: Data Saved Successfully";
            }
            catch
            {
                // Any exception from the lookup or the save ends here and still redirects to
                // Index.
                TempData["msg"] = "e: Error Occrs , Try again ,Please ";
            }
            return RedirectToAction("index", "Settings");
        }
        
        
        
        
        

        public ActionResult EditTemp(int id)
        {
            var a = db.EmailTemplate.Where(w => w.id == id).FirstOrDefault();

            return View(a);
        }
        /// <summary>
        /// Input validation is off here too, so edited template bodies may contain HTML.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [ValidateInput(false)]
        public ActionResult EditTemp(EmailTemplate s)
        {
            try
            {
                var a = db.EmailTemplate.Where(x => x.id == s.id).FirstOrDefault();
                if (a != null)
                {
                    a.msg = s.msg;
                    a.name = s.name;
                    a.title = s.title;

                }
                else { TempData["msg"] = "e: Error Data"; return RedirectToAction("index", "Settings"); }

                db.Logs.Add(new Logs() { AdminID = AdminId, TableName = "Edit Template", Action = "Edit", TransitionAt = dt, IP = ipAddress });
                db.SaveChanges();
                TempData["msg"] = "s: Data Saved Successfully";
            }
            catch
            {
                TempData["msg"] = "e: Error Occrs , Try again ,Please ";
            }
            return RedirectToAction("index", "Settings");
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteTemp(int? id)
        {

            // A request without an id is rejected before any database work.
            if (id == null)
            {
                TempData["msg"] = "e: Error Link ";
                return RedirectToAction("Index", "Settings");
            }
            // Find ignores is_delete, so a template that is already deleted passes this check.
            if (db.EmailTemplate.Find(id) == null)
            {
                TempData["msg"] = "e: Error Link";
                return RedirectToAction("Index", "Settings");
            }

            try
            {
                // The lookup only matches templates not yet deleted, so a repeated delete finds
                // nothing. The resulting exception is reported by the catch as an error.
                db.EmailTemplate.Where(w => w.id == id && w.is_delete == false).FirstOrDefault().is_delete = true;

                db.Logs.Add(new Logs() { AdminID = AdminId, TableName = "Email Template", Action = "Delete", TransitionAt = dt, IP = ipAddress });
                db.SaveChanges();
                TempData["msg"] = "s: Deleted Successfully";

            }
            catch
            {
                TempData["msg"] = "e: Error Occurs";
            }
            return RedirectToAction("Index", "Settings");
        }


    }
}
