/*
 * Manages FAQ entries from the control panel through a searchable, paged list, an edit form, and
 * posted actions that add an entry, save an edit or flip its active or public flag. The posted
 * actions share one pattern: look up the row, change it, add a Logs row with admin, table, action,
 * time and IP, save, then redirect to Index with a TempData message prefixed s: or e:. Saving an
 * edit to an entry that has an author also pushes a notification to that author and stores it in
 * Notifications.
 */
using tormeRia.Models;
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;



namespace tormeRia.Areas.CP.Controllers
{
    public class FAQsController : BaseController
    {
        // GET: CP/FAQs
        public ActionResult Index(int len=10, string q="" , int PageId = 1)
        {
            var s = db.FAQs.Where(x => x.question.Contains(q) || x.answer.Contains(q) ).OrderByDescending(x => x.id).Count();
            // A len of 0 counts as one page; otherwise 25 matches at len 10 give ceil(2.5) = 3
            // pages, and a PageId outside 1..3 falls back to 1.
            var totalPagesCount = len == 0 ? 1 : (int)Math.Ceiling((float)s / len);
            if (PageId < 1 || PageId > totalPagesCount)
            {
                PageId = 1;
            }
            var skip = len * (PageId - 1);
            ViewBag.PageId = PageId;
            ViewBag.PageCount = totalPagesCount;
            ViewBag.BaseURL = "/CP/FAQs/?q=" + q;
            // Rows match when q occurs anywhere in the question or the answer, newest id first.
            var data = db.FAQs.Where(x => x.question.Contains(q) || x.answer.Contains(q)).OrderByDescending(x => x.id).Skip(skip).Take(len);
            // A len of 0 drops Skip and Take and lists every match on one page.
            if (len == 0)
                data = db.FAQs.Where(x => x.question.Contains(q) || x.answer.Contains(q)).OrderByDescending(x => x.id);
            ViewBag.q = q;
            return View(data.ToList());
        }

        public ActionResult Edit(int id)
        {
            // FirstOrDefault gives null when no FAQ has this id, and that null is passed on as the
            // view model.
            var faq = db.FAQs.Where(w => w.id == id).FirstOrDefault();
            return View(faq);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit( FAQs s,string is_public1 = "")
        {
            try
            {
                // Only answer, question, active and is_public are taken from the post; other
                // columns keep their stored values, and saving always marks the entry active.
                FAQs itemFromDB = db.FAQs.Where(x => x.id == s.id).FirstOrDefault();
                if (itemFromDB != null)
                {
                    
                    itemFromDB.answer = s.answer;
                    itemFromDB.question = s.question;
                    itemFromDB.active = true;
                    // Any posted value containing on makes the entry public; an absent value keeps
                    // the default empty string and makes it private.
                    if (is_public1.Contains("on"))
                        itemFromDB.is_public = true;
                    else
                    itemFromDB.is_public = false;


                }
                else
                {
                    TempData["msg"] = "e: Error Data";
                    return RedirectToAction("Index", "FAQs");

                }
                // The edit is saved before the notification and log steps, so an exception in
                // those steps still leaves the edit stored while the message reports an error.
                db.SaveChanges();
                // Only entries tied to an author notify anyone: a push through SendNotification
                // with action ask and the entry id, plus a stored Notifications row with the
                // question as title and the answer as message, unread and not deleted.
                if (itemFromDB.auther_id != null)
                {
                    var auther = db.authers.Where(w => w.id == itemFromDB.auther_id).FirstOrDefault();
                    SendNotification(auther.id, auther.fcm_token, auther.device_type, "ask", itemFromDB.id.ToString(), "FAQ Reply", itemFromDB.answer, "");
                    Notifications notifications = new Notifications();
                    notifications.action = "ask";
                    notifications.action_id = itemFromDB.id;
                    notifications.auther_id = auther.id;
                    notifications.earning = "";
                    notifications.is_read = false;
                    notifications.price = 0;
                    notifications.is_delete = false;
                    notifications.sku = "";
                    notifications.title = itemFromDB.question;
                    notifications.order_number = "";
                    notifications.message = itemFromDB.answer;
                    notifications.date = dt;
                    db.Notifications.Add(notifications);
                    db.SaveChanges();
                }
                db.Logs.Add(new Logs { AdminID = AdminId, TableName = "FAQs", Action = "Edit", TransitionAt = dt, IP = ipAddress });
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
        public ActionResult Add(string ques,string ans)
        {
            try
            {
                // A duplicate is a question with exactly the same text that is already active; an
                // inactive entry with the same text does not block a new one.
                FAQs itemFromDB = db.FAQs.Where(x => x.question.Equals(ques) && x.active == true).FirstOrDefault();
                
                FAQs faq = new FAQs();
                if (itemFromDB is null)
                {
                   
                    faq.question = ques;
                    faq.answer = ans;
                    faq.date = dt;
                    // New entries start inactive, private and with no author, and record the
                    // adding admin in inserted_id; a later Edit is what sets them active.
                    faq.active = false;
                    faq.auther_id = null;
                    faq.is_public = false;
                    faq.inserted_id = admin1.ID;
                    db.FAQs.Add(faq);
                    db.SaveChanges();

                }
                else
                {
                    TempData["msg"] = "e: Error Data";
                    return RedirectToAction("Index", "FAQs");
                  
                }
                db.Logs.Add(new Logs { AdminID = AdminId, TableName = "FAQs", Action = "Add", TransitionAt = dt, IP = ipAddress });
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
            var itemFromDB = db.FAQs.Where(e => e.id == id).FirstOrDefault();
            if (id == null || itemFromDB == null)
            {
                TempData["msg"] = "e: Error Link";
               
                return RedirectToAction("index", "FAQs");
            }
           
            // Each post flips active, so this one action both activates and deactivates, and the
            // log records it as an Edit.
            itemFromDB.active = !itemFromDB.active;
            db.Logs.Add(new Logs { AdminID = AdminId, TableName = "FAQs", Action = "Edit", TransitionAt = dt, IP = ipAddress });
            db.SaveChanges();
            TempData["msg"] =  "s: Question Activated Successfully";
           
            return RedirectToAction("index", "FAQs");
        }
       [HttpPost]
       [ValidateAntiForgeryToken]
       public ActionResult Public(int? id)
        {
            var itemFromDB = db.FAQs.Where(e => e.id == id).FirstOrDefault();
            if (id == null || itemFromDB == null)
            {
                TempData["msg"] = "e: Error Link";

                return RedirectToAction("index", "FAQs");
            }

            // Flips public only; active stays as it is.
            itemFromDB.is_public = !itemFromDB.is_public;


            db.Logs.Add(new Logs { AdminID = AdminId, TableName = "FAQs", Action = "Edit", TransitionAt = dt, IP = ipAddress });
            db.SaveChanges();
            TempData["msg"] = "s: Question Changed Successfully";

            return RedirectToAction("index", "FAQs");
        }
    }
}
