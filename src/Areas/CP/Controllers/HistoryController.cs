/*
 * Lists invoices joined with their authers as a filtered, paged history, and soft-deletes
 * invoices. Invoices builds one filter that getInvoicesAndAuthers applies to the joined rows, then
 * queries again to cut out one page. DeleteInvoice flags an invoice, adds a Logs row and saves
 * both before redirecting back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Linq.Expressions;
using tormeRia.Models;
using System.Data.Entity;
using Microsoft.AspNet.Identity.Owin;

namespace tormeRia.Areas.CP.Controllers
{
    public class HistoryController : BaseController
    {
        /// <summary>
        /// Inner join on auther_id, so invoices without a matching auther never appear; the filter
        /// runs on the projected rows, newest date first.
        /// </summary>
        public List<InvoicesAuthers> getInvoicesAndAuthers(Expression<Func<InvoicesAuthers, bool>> filter)
        {
            return db.Invoices.Join(db.authers, invoice => invoice.auther_id, auther => auther.id, (invoice, auther) => new InvoicesAuthers
            {
                Row_ = 1,
                id = invoice.id,
                description = invoice.description,
                period = invoice.period,
                date = invoice.date,
                is_delete = invoice.is_delete,
                auther_id = invoice.auther_id,
                file_name = invoice.file_name,
                date_from = invoice.date_from,
                date_to = invoice.date_to,
                name = auther.name,
                email = auther.email,
                contract_numb = auther.contract_numb,

            }).Where(filter).OrderByDescending(x => x.date).ToList();

        }
        public ActionResult Invoices(int? auther_id, DateTime? date1 = null, DateTime? date2 = null, int len = 20, int PageId = 1)
        {
            // A null parameter drops its clause. With both dates set, date_from and date_to must
            // both lie between date1 and date2.
            Expression<Func<InvoicesAuthers, bool>> f = x => (auther_id == null || x.auther_id == auther_id) && (date1 == null || (x.date_from >= date1 && x.date_from <= date2)) && (date2 == null || (x.date_to <= date2 && x.date_to >= date1)) && (x.is_delete == false);
            int Count = getInvoicesAndAuthers(f).Count();
            int CountAll;
            
            // Any filter makes the total the filtered count; otherwise it counts every non-deleted
            // invoice.
            if ((auther_id != 0 && auther_id != null) || date1 != null || date2 != null ) {
                CountAll = Count;
            }
            else
            CountAll = db.Invoices.Where(x=> x.is_delete == false).Count();
            // 45 rows at len 20 gives ceiling(2.25) = 3 pages; an out-of-range PageId falls back
            // to 1.
            int PageCount = (int)Math.Ceiling((float)CountAll / len);
            if (PageId < 1 || PageId > PageCount)
                PageId = 1;
            int Skip = len * (PageId - 1);
            // Skip and Take run on the returned list, so the whole filtered set is loaded before
            // one page is kept.
            var joined2 = getInvoicesAndAuthers(f).Skip(Skip).Take(len).ToList();
            ViewBag.PageId = PageId;
            ViewBag.PageCount =  PageCount;
            ViewBag.BaseURL = "/CP/History/Invoices?auther_id="+auther_id+"&date1="+date1+"&date2="+date2;
            ViewBag.auther_id = auther_id;
            ViewBag.date1 = date1;
            ViewBag.date2 = date2;
            return View(joined2);
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteInvoice(int? id)
        {
            
            if (id == null)
            {
                TempData["msg"] = "e: Error in Link";
                return RedirectToAction("Invoices", "History");
            }
            try
            {
                var checkInvoice = db.Invoices.Where(e => e.id == id).FirstOrDefault();
               // An unknown id leaves checkInvoice null, so this throws and the catch sets the
               // error message.
               checkInvoice.is_delete = true;
               
                Logs lg = new Logs();
                lg.AdminID = AdminId;
                lg.TableName = "Invoices";
                lg.Action = "Delete";
                lg.TransitionAt = dt;
                lg.IP = ipAddress;
                db.Logs.Add(lg);
                // One SaveChanges commits the flag and its log row together.
                db.SaveChanges();
                TempData["msg"] = "s: Deleted Successfully";
            }
            catch
            {
                TempData["msg"] = "e: Error Occurs";
            }
            // Going back to the referring page keeps its filters and page number.
            if (Request.UrlReferrer != null)
            {
                return Redirect(Request.UrlReferrer.ToString());
            }
            return RedirectToAction("Invoices", "History");
        }
    }
}
