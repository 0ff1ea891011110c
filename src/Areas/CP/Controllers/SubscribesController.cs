/*
 * Admin-area controller that lists soft-deleted-aware newsletter subscriptions with search and
 * paging, and soft-deletes them, while its Edit, Add and Active actions work on the FAQs table
 * instead. Each write action changes an entity, adds a Logs row with the admin id, time and IP
 * taken from BaseController, then saves. The outcome is put in TempData["msg"] with an "s:" or
 * "e:" prefix, and the action redirects back to an Index page.
 */
using tormeRia.Models;
using System;
using System.Linq;
using System.Web.Mvc;

namespace tormeRia.Areas.CP.Controllers
{
    
    public class SubscribesController : BaseController
    {
        /// <summary>
        /// The filter matches q against the email or the date's string form, and excludes rows
        /// where is_delete is true. An empty q matches every remaining row.
        /// </summary>
        public ActionResult Index(int len = 10, string q = "", int PageId = 1)
        {
            ViewBag.PageId = PageId;
            var Total = db.Subscribe.Where(x => (x.email.Contains(q) || x.date.Value.ToString().Contains(q)) && x.is_delete == false).OrderByDescending(x => x.id).Count();
            // With Total = 25 and len = 10, 2.5 rounds up to 3 pages.
            var TotalPages = (int)Math.Ceiling((float)Total / len);

            // An out-of-range page falls back to page 1. When no rows match, TotalPages is 0, so
            // PageId becomes 1 and PagingStart becomes 0.
            if (PageId < 1 || PageId > TotalPages)
                PageId = 1;
            // Page 3 with len 10 skips 20 rows.
            int PagingStart = len * (PageId - 1);

            ViewBag.PageCount = TotalPages;
            ViewBag.BaseURL = "/CP/Subscribes/?q=" + q;

            // This repeats the same filter and ordering used for the count, so the page slice
            // agrees with TotalPages.
            var s = db.Subscribe.Where(x => (x.email.Contains(q) || x.date.Value.ToString().Contains(q)) && x.is_delete == false).OrderByDescending(x => x.id).Skip(PagingStart).Take(len);

            ViewBag.q = q;
            return View(s.ToList());
        }
        public ActionResult Edit(int id)
        {
            var a = db.FAQs.Where(w => w.id == id).FirstOrDefault();

            return View(a);
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit(FAQs s)
        {
            try
            {
                var a = db.FAQs.Where(x => x.id == s.id).FirstOrDefault();
                // Only the question and answer text are copied from the posted model. Active state
                // and dates stay as stored.
                if (a != null)
                {
                    a.answer = s.answer;

                    a.question = s.question;
                }
                else { TempData["msg"] = "e: Error Data"; return RedirectToAction("Index", "FAQs"); }
                
                db.Logs.Add(new Logs() { AdminID = AdminId, TableName = "Questions", Action = "Edit", TransitionAt = dt, IP = ipAddress });
                db.SaveChanges();
                TempData["msg"] = "s: Data Saved Successfully";
            }
            catch
            {
                TempData["msg"] = "e: Error Occrs , Try again ,Please ";
            }
            return RedirectToAction("Index", "FAQs");
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Add(string ques, string ans)
        {
            try
            {

                // A duplicate is only a question with identical text that is currently active.
                // Inactive copies don't block the insert.
                var v = db.FAQs.Where(x => x.question.Equals(ques) && x.active == true).FirstOrDefault();
                var a = new FAQs();
                if (v == null)
                {
                    a.question = ques;
                    a.answer = ans;
                    a.date = dt;
                    // New questions start inactive and must be switched on through Active.
                    a.active = false;
                    a.auther_id = null;
                    a.inserted_id = admin1.ID;
                    db.FAQs.Add(a);
                    // The question is saved before the log row. If the second save throws, the
                    // question stays stored even though the catch reports an error.
                    db.SaveChanges();
                }
                else { TempData["msg"] = "e: Error Data"; return RedirectToAction("Index", "FAQs"); }
                db.Logs.Add(new Logs() { AdminID = AdminId, TableName = "Questions", Action = "Add", TransitionAt = dt, IP = ipAddress });
                db.SaveChanges();
                TempData["msg"] = "s: Data Saved Successfully";
            }
            catch
            {
                TempData["msg"] = "e: Error Occurs , Try again ,Please ";
            }
            return RedirectToAction("Index", "FAQs");
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Active(int? id)
        {

            var m = db.FAQs.Where(e => e.id == id).FirstOrDefault();
            if (id == null || m == null)
            {
                TempData["msg"] = "e: Error Link";
                return RedirectToAction("index", "FAQs");
            }

            // This flips the current state, so one action both activates and deactivates a
            // question.
            m.active = !m.active;
            db.Logs.Add(new Logs() { AdminID = AdminId, TableName = "FAQs", Action = "Edit", TransitionAt = dt, IP = ipAddress });
            db.SaveChanges();

            TempData["msg"] = "s: Question Activated Successfully";
            // The action returns to the referring page when there is one, so the admin stays on
            // the list page they came from.
            if (Request.UrlReferrer != null)
            {
                return Redirect(Request.UrlReferrer.ToString());
            }
            return RedirectToAction("index", "FAQs");
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Delete(int? id)
        {
            
                if (id == null)
                {
                    TempData["msg"] = "e: Error Link ";
                    return RedirectToAction("Index", "Subscribes");
                }
                // Find matches any row with this id, including ones already soft-deleted.
                if (db.Subscribe.Find(id) == null)
                {
                    TempData["msg"] = "e: Error Link";
                    return RedirectToAction("Index", "Subscribes");
                }

                try
                {
                    // If the row is already marked deleted, FirstOrDefault returns null and the
                    // assignment throws. The catch then sets the error message and nothing is
                    // saved.
                    db.Subscribe.Where(w => w.id == id && w.is_delete == false).FirstOrDefault().is_delete = true;

                    db.Logs.Add(new Logs() { AdminID = AdminId, TableName = "Subscribe", Action = "Delete", TransitionAt = dt, IP = ipAddress });
                    db.SaveChanges();
                    TempData["msg"] = "s: Deleted Successfully";

                }
                catch
                {
                    TempData["msg"] = "e: Error Occurs";
                }
            return RedirectToAction("Index", "Subscribes");
        }


    }
}
