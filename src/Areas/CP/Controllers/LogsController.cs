/*
 * Serves the control panel's log screens: a paged, searchable list of log entries and a post that
 * clears them all. Both actions use the inherited db context, and the list uses RowsPerPage and
 * shared ViewBag values for paging links.
 */
using tormeRia.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace tormeRia.Areas.CP.Controllers
{
    public class LogsController : BaseController
    {
        // GET: CP/Logs
        public ActionResult Index(string q = "", int PageId = 1)
        {
            // Counts entries whose Action or TableName contains q, then rounds up to whole pages;
            // for example, 45 matches with RowsPerPage 20 gives 3 pages.
            int PageCount = (int)Math.Ceiling(db.Logs.Where(x => x.Action.Contains(q) || x.TableName.Contains(q)).OrderByDescending(x => x.ID).Count() / (float)RowsPerPage);
            // With no matches PageCount is 0, so any PageId resets to 1 and the list comes back
            // empty.
            if (PageId > PageCount || PageId < 1)
            {
                PageId = 1;
            }
            // Page 3 with 20 rows per page skips 40 rows.
            int RowsToSkip = RowsPerPage * (PageId - 1);
            ViewBag.PageId = PageId;
            ViewBag.PageCount = PageCount;
            ViewBag.BaseURL = "/CP/Logs/?q=" + q;
            List<Logs> logs = db.Logs.Where(x => x.Action.Contains(q) || x.TableName.Contains(q)).OrderByDescending(x => x.ID).Skip(RowsToSkip).Take(RowsPerPage).ToList();
            ViewBag.q = q;
            return View(logs);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult deleteAll()
        {

            var list = db.Logs.ToList();

            foreach (var y in list)
            {
                db.Logs.Remove(y);
            }
            // The new entry is recorded after the removals, so it survives the purge.
            db.Logs.Add(new Logs()
            {
                AdminID = this.AdminId,
                TableName="Los",
                Action="Delete All",
                TransitionAt = this.dt,
                IP = this.ipAddress
            });
            // A single save applies the removals and the new entry together.
            db.SaveChanges();
            TempData["msg"] = "s: Deleted Successfully";
            if (Request.UrlReferrer != null)
            {
                return Redirect(Request.UrlReferrer.ToString());
            }
            else
            {
                return RedirectToAction("index", "Logs");
            }



        }

    }
}
