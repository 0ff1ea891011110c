/*
 * Lists cron log entries for the control panel, filtered to an optional date range and paged
 * newest first by Id. The same filter runs twice: once to count matches for the page total, and
 * once to fetch the requested page. The results go to the view through ViewBag.
 */
using tormeRia.Models;
using System;
using System.Data.Entity;
using System.Linq;
using System.Web.Mvc;
namespace tormeRia.Areas.CP.Controllers
{
    public class CronJobController : BaseController
    {
        // GET: CP/CronJob
        public ActionResult Index(DateTime? date1 = null, DateTime? date3 = null, int len = 20, int PageId = 1)
        {
            // Rows with a null date always match; a missing date1 or date3 leaves that side open.
            var s = db.cronLog.Where(x => x.date == null || ((date1 == null || x.date >= date1) && (date3 == null || x.date <= date3))).Count();
            var totalPagesCount = (int)Math.Ceiling((float)s / len);
            // With 45 matches and len 20 the total is ceil(2.25) = 3 pages, and any PageId outside
            // 1..3 falls back to page 1, which skips 20 * 0 rows.
            if (PageId < 1 || PageId > totalPagesCount)
            {
                PageId = 1;
            }
            var skip = len * (PageId - 1);
            ViewBag.BaseURL = "/CP/CronJob/Index?date1=" + date1 + "&date3=" + date3;

            var cronJob = db.cronLog.Where(x =>(x.date == null || (date1 == null || x.date >= date1) && (date3 == null || x.date <= date3))).OrderByDescending(x => x.Id).Skip(skip).Take(len).ToList();
            ViewBag.PageId = PageId;
            ViewBag.PageCount = totalPagesCount;
            ViewBag.cronJob = cronJob;
            ViewBag.date1 = date1;
            ViewBag.date3 = date3;
            return View();
        }
    }
}
