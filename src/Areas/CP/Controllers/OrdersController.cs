/*
 * Handles the control-panel order screens: paged and filtered order lists, order details, manual
 * order entry, soft deletion and bulk import from an Excel sheet. Adding, importing and deleting
 * an order all go through the same chain of steps. The code finds the book by SKU, picks an
 * earnings percentage from two scheme tables, and adds or subtracts that share of the price in the
 * book's BookTotalForPeriod row. It then recomputes the author's total_last_period from all of
 * that author's period rows and, on insert, sends and stores a notification. Each step calls
 * SaveChanges on its own, so work that finishes before a failure stays saved. Sheet rows that
 * cannot become orders go to Temp_Orders, which show2 lists and generate2 exports again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using tormeRia.Models;
using System.IO;
using ClosedXML.Excel;
using ExcelDataReader;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace tormeRia.Areas.CP.Controllers
{
    /// <summary>
    /// db, dt, AdminId, ipAddress and SendNotification are used here but not declared in this
    /// class. Messages placed in TempData["msg"] start with "e:" for errors and "s:" for success.
    /// </summary>
    public class OrdersController : BaseController
    {
        // GET: Orders
        public ActionResult Index(string q = "", string num = null, string sku = null, int auther_id = 0, string tit = "", int len = 20, int PageId = 1)
        {
            // Index lists non-deleted orders, newest date first, one page at a time. It filters by
            // exact order number, by case-insensitive substrings of sku and product, and by author
            // id. A null or empty filter, or auther_id 0, turns that filter off.
            var r = db.Set<Orders>().AsQueryable();
            // The total drives paging. When any filter is supplied it is counted with the same
            // predicate as the page query below.
            var TotalRows = (num == null && sku == null && tit == null && auther_id == 0) ? r.Count() : r.Count(x => (num == null || num == "" || x.order_number == num) && (sku == null || sku == "" || x.sku.ToLower().Contains(sku.ToLower())) && (tit == null || tit == "" || x.product.ToLower().Contains(tit.ToLower())) && (auther_id == 0 || x.auther_id == auther_id) && x.is_delete == false);
            // Example: 45 matching rows with len 20 give Ceiling(2.25) = 3 pages.
            var PageCount = (int)Math.Ceiling((float)TotalRows / len);
            // An out-of-range page number falls back to page 1. With no rows PageCount is 0, so
            // any PageId becomes 1 and an empty list is shown.
            if (PageId < 1 || PageId > PageCount) { PageId = 1; }
            // Page 3 with len 20 skips 40 rows, and Take then returns the last 5 of 45.
            var RecSkip = len * (PageId - 1);
            // The query is sorted before Skip/Take because Entity Framework needs an ordered query
            // to skip rows, and the order keeps pages stable.
            r = r.Where(x => ((num == null || num == "" || x.order_number == num) && (sku == null || sku == "" || x.sku.ToLower().Contains(sku.ToLower())) && (tit == null || tit == "" || x.product.ToLower().Contains(tit.ToLower())) && (auther_id == 0 || x.auther_id == auther_id) && x.is_delete == false)).OrderByDescending(x => x.date).Skip(RecSkip).Take(len);
            var List = r.ToList();
            ViewBag.PageId = PageId;
            ViewBag.PageCount = PageCount;
            // The filters are handed back so the view can rebuild paging links and refill its
            // search fields.
            ViewBag.BaseURL = "/CP/Orders/?num=" + num + "&sku=" + sku + "&auther_id=" + auther_id + "&tit=" + tit;
            ViewBag.num = num;
            ViewBag.title = tit;
            ViewBag.sku = sku;
            ViewBag.auther = "";
            // The author is looked up only to show a name in the filter box. A missing or deleted
            // author leaves the name empty.
            var auther = db.authers.Where(f => f.is_delete == false && f.id == auther_id).FirstOrDefault();
            if (auther != null)
            {
                ViewBag.auther = auther.name;

            }
            return View(List);
        }

        /// <summary>
        /// Returns the partial view with a dropdown of non-deleted books, using each title as both
        /// value and text.
        /// </summary>
        public ActionResult getBooksList()
        {
            ViewBag.tit = new SelectList(db.book.Where(w => w.is_delete == false).ToList(), "title", "title");
            return PartialView("~/Areas/CP/Views/Orders/_getBooksPartial.cshtml");
        }

        public ActionResult getBooksSKUPartial()
        {

            // Same as getBooksList, but the dropdown's value and text are each book's isbn13.
            ViewBag.sku = new SelectList(db.book.Where(w => w.is_delete == false).ToList(), "isbn13", "isbn13");
            return PartialView("~/Areas/CP/Views/Orders/_getBooksSKUPartial.cshtml");
        }

        /// <summary>
        /// Show lists one author's orders, where id is the auther_id. It searches text q across
        /// quantity, name, comments, sku, product, order number, order date and total price, newest
        /// id first.
        /// </summary>
        public ActionResult Show(int id, int len = 20, string q = "", int PageId = 1)
        {
            // The count uses exactly the same predicate as the page query below, so PageCount
            // matches the rows that can be listed. Numeric and date fields are turned into strings
            // first so that they can be matched by text.
            int TotalRows = db.Orders.Where(x => x.is_delete == false && x.auther_id == id && (x.quantity_ordered.ToString().Contains(q) || x.Name.Contains(q) || x.comments.Contains(q) || x.sku.Contains(q) || x.product.Contains(q) || x.order_number.Contains(q) || x.order_date.Value.ToString().Contains(q) || x.total_price.ToString().Contains(q))).OrderByDescending(x => x.id).Count();
            var PageCount = (int)Math.Ceiling((float)TotalRows / len);
            if (PageId < 1 || PageId > PageCount) { PageId = 1; }
            var RecSkip = len * (PageId - 1);
            ViewBag.PageId = PageId;
            ViewBag.PageCount = PageCount;
            // The base URL carries q so that page links repeat the same search.
            ViewBag.BaseURL = "/CP/Orders/Show/" + id + "?q=" + q;

            var List = db.Orders.Where(x => x.is_delete == false && x.auther_id == id && (x.quantity_ordered.ToString().Contains(q) || x.Name.Contains(q) || x.comments.Contains(q) || x.sku.Contains(q) || x.product.Contains(q) || x.order_number.Contains(q) || x.order_date.Value.ToString().Contains(q) || x.total_price.ToString().Contains(q))).OrderByDescending(x => x.id).Skip(RecSkip).Take(len).ToList();
            ViewBag.q = q;
            return View(List);
        }

        /// <summary>
        /// OrdBooks lists non-deleted orders whose sku contains the given sku, case-insensitively.
        /// num, title and auth are only passed back to the view.
        /// </summary>
        public ActionResult OrdBooks(string sku, string q = "", string num = null, string sku1 = null, int auth = 0, string title = null, int len = 20, int PageId = 1)
        {
            var r = db.Set<Orders>().AsQueryable();
            // With sku null the first branch counts all non-deleted orders. An empty sku reaches
            // the same result through the sku == "" term of the second branch.
            var TotalRows = (sku == null) ? r.Count(x => x.is_delete == false) : r.Count(x => (sku == null || sku == "" || x.sku.ToLower().Contains(sku.ToLower())) && x.is_delete == false);
            var PageCount = (int)Math.Ceiling((float)TotalRows / len);
            if (PageId < 1 || PageId > PageCount) { PageId = 1; }
            var RecSkip = len * (PageId - 1);
            // Paging works as in Index: newest date first, RecSkip rows skipped and len rows
            // taken.
            r = r.Where(x => (sku == null || sku == "" || x.sku.ToLower().Contains(sku.ToLower())) && x.is_delete == false).OrderByDescending(x => x.date).Skip(RecSkip).Take(len);
            var List = r.ToList();
            ViewBag.PageId = PageId;
            ViewBag.PageCount = PageCount;
            ViewBag.BaseURL = "/CP/Orders/OrdBooks?sku=" + sku;
            ViewBag.num = num;
            ViewBag.title = title;
            ViewBag.sku = sku;
            ViewBag.auth = auth;
            return View(List);

        }

        /// <summary>
        /// Shows one non-deleted order together with the first billing and shipping address stored
        /// for its author and their country names.
        /// </summary>
        public ActionResult Details(int id)
        {
            var item = db.Orders.Where(r => r.id == id && r.is_delete == false).FirstOrDefault();
            if (item == null)
            {
                // An unknown or already deleted id sends the user back to the list with an error
                // message instead of an empty page.
                TempData["msg"] = "e: Error Link";
                return RedirectToAction("Index", "Orders");
            }
            // aid is the order's author as an int, and both address lookups use it.
            int aid = Convert.ToInt32(item.auther_id);
            ViewBag.item = item;
            // Only the author's first billing address is used. When there is none, ViewBag.billing
            // and ViewBag.bcountry stay unset.
            var billing = db.BillingAddress.Where(b => b.auther_id == aid).FirstOrDefault();
            if (billing != null)
            {
                ViewBag.bcountry = db.country.Where(f => f.id == billing.BillingCountry).FirstOrDefault().country_en_name;
                ViewBag.billing = billing;

            }
            // The shipping address is handled like billing. Its country name comes from the
            // country table by the stored id.
            var shipping = db.ShippingAddress.Where(b => b.auther_id == aid).FirstOrDefault();
            if (shipping != null)
            {
                ViewBag.scountry = db.country.Where(f => f.id == shipping.ShippingCountry).FirstOrDefault().country_en_name;
                ViewBag.shipping = shipping;
            }
            return View();
        }

        /// <summary>
        /// Soft-deletes an order and takes its earnings back out of the matching book period total.
        /// It then recomputes the author's total_last_period and writes a log entry.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Delete(int? id)
        {
            // A missing id goes straight back to the list without touching the database.
            if (id == null)
            {
                TempData["msg"] = "e: Error Link ";
                return RedirectToAction("Index", "Orders");
            }
            // Find only checks that the id exists, deleted or not. The reload inside the try block
            // then requires is_delete to be false.
            Orders item = db.Orders.Find(id);
            if (item == null)
            {
                TempData["msg"] = "e: Error Link";
                return RedirectToAction("Index", "Orders");
            }
            try
            {
                // For an order that is already soft-deleted, itemFromDB is null and the next line
                // throws. The catch then shows "e: Error Occurs" and nothing is changed.
                var itemFromDB = db.Orders.Where(w => w.id == id && w.is_delete == false).FirstOrDefault();
                // itemFromDB is tracked, so this flag is written by the next SaveChanges that
                // runs. That is inside the earnings branch, or together with the log entry when no
                // book matches.
                itemFromDB.is_delete = true;

                // The earnings are reversed only when a non-deleted book has the order's sku as
                // its isbn13.
                var bk = db.book.Where(r => r.isbn13 == itemFromDB.sku && r.is_delete == false).FirstOrDefault();
                if (bk != null)
                {
                    var earn_order = itemFromDB.local_sort_text1;
                    var earn_book = bk.earnings_scheme;
                    // The scheme_1 row is the first one whose text contains the order's
                    // local_sort_text1, and the scheme_2 row the first whose text contains the
                    // book's earnings_scheme. A miss gives id 0.
                    var sc1 = db.scheme_1.FirstOrDefault(s1 => s1.text.Contains(earn_order));
                    var sc1_id = 0;
                    if (sc1 != null) { sc1_id = sc1.id; }

                    var sc2 = db.scheme_2.FirstOrDefault(s2 => s2.text.Contains(earn_book));
                    var sc2_id = 0;
                    if (sc2 != null) { sc2_id = sc2.id; }

                    // Earnings rows are keyed by both scheme ids and the sku. With no match earn
                    // stays 0, so the totals below are left unchanged.
                    var earning = db.Earnings.AsNoTracking().FirstOrDefault(er => er.id_scheme_1 == sc1_id && er.id_scheme_2 == sc2_id && er.sku == itemFromDB.sku);


                    double earn = 0.0;
                    if (earning != null)
                    {
                        // value is a percentage of total_price. Example: value 15 on a 40.00 order
                        // gives 6.0.
                        earn = Convert.ToDouble(((earning.value / 100) * itemFromDB.total_price));
                    }
                    // The order month decides period and years in the same way as in Add and the
                    // import. Months 5 to 10 give period 2; all other months give period 1.
                    int m = itemFromDB.order_date.Value.Month;
                    int y1 = itemFromDB.order_date.Value.Year;
                    int y2 = itemFromDB.order_date.Value.Year;
                    int period = 0;
                    if (m > 4 && m < 11)
                    {
                        period = 2;
                        y2 = itemFromDB.order_date.Value.Year;
                    }
                    else
                    {
                        period = 1;
                        if (m > 10 || m == 12)
                        {
                            y1 = itemFromDB.order_date.Value.Year;
                            y2 = itemFromDB.order_date.Value.Year + 1;
                        }
                        else
                        {
                            y1 = itemFromDB.order_date.Value.Year - 1;
                            y2 = itemFromDB.order_date.Value.Year;
                        }

                    }

                    string dateFrom = db.Periods.FirstOrDefault(p => p.id == period).date_from;
                    string dateTo = db.Periods.FirstOrDefault(p => p.id == period).date_to;

                    // Picks the book's unreset total whose date range covers the order date. It is
                    // read with AsNoTracking, and setting its state to Modified attaches it so the
                    // change is saved.
                    var tr = db.BookTotalForPeriod.AsNoTracking().FirstOrDefault(bt => bt.sku == itemFromDB.sku && bt.from_date <= itemFromDB.order_date && bt.to_date >= itemFromDB.order_date && bt.is_reset == false);
                    if (tr != null)
                    {
                        // The amount is subtracted only while the total is positive. The next
                        // check clamps a negative result to 0, so 5 minus 8 gives -3, which is
                        // stored as 0.
                        if (tr.total_earnings > 0)
                        {

                            tr.total_earnings -= earn;
                            db.Entry(tr).State = System.Data.Entity.EntityState.Modified;
                            db.SaveChanges();
                        }
                        if (tr.total_earnings < 0)
                        {
                            tr.total_earnings = 0;
                            db.Entry(tr).State = System.Data.Entity.EntityState.Modified;
                            db.SaveChanges();
                        }
                    }

                    // A second period comes from dt, independently of the order date. Months 5 to
                    // 10 give period 1 with years (Y-1, Y). Months 11 and 12 give period 2 with
                    // (Y, Y). Months 1 to 4 give period 2 with (Y-1, Y-1).
                    int m2 = dt.Month;
                    int year1p = dt.Year;
                    int year2p = dt.Year;
                    int p2 = 0;
                    if (m2 > 4 && m2 < 11)
                    {
                        year1p = dt.Year - 1;
                        year2p = dt.Year;
                        p2 = 1;
                    }
                    else if (m2 > 10 && m2 <= 12)
                    {
                        year1p = dt.Year;
                        year2p = dt.Year;
                        p2 = 2;
                    }
                    else
                    {
                        year1p = dt.Year - 1;
                        year2p = dt.Year - 1;
                        p2 = 2;
                    }

                    // val1 adds up total_earnings over every unreset period row of the author's
                    // non-deleted books whose from-year is at most year1p, whose to-year is at
                    // most year2p and whose period_id is p2. Example: dt in July 2024 gives p2 1,
                    // from-year up to 2023 and to-year up to 2024.
                    double val1 = 0;
                    var books = db.book.AsNoTracking().Where(w => w.auther_id == item.auther_id && w.is_delete == false).ToList();
                    if (books.Count() > 0)
                    {
                        foreach (var lk in books)
                        {
                            var th = db.BookTotalForPeriod.AsNoTracking().Where(q => q.sku == lk.isbn13 && q.from_date.Value.Year <= year1p && q.to_date.Value.Year <= year2p && q.is_reset == false && q.period_id == p2).ToList();
                            if (th.Count() > 0)
                            {
                                foreach (var op in th)
                                {
                                    val1 += Convert.ToDouble(op.total_earnings);
                                }
                            }
                        }
                    }
                    // The new sum replaces total_last_period outright. It therefore already
                    // includes the subtraction saved above.
                    var s = db.authers.AsNoTracking().Where(q => q.id == item.auther_id).FirstOrDefault();
                    if (s != null)
                    {
                        s.total_last_period = val1;
                        db.Entry(s).State = System.Data.Entity.EntityState.Modified;
                        db.SaveChanges();
                    }


                }
                // The log entry is written for every delete that gets this far, whether or not a
                // book matched.
                db.Logs.Add(new Logs
                {
                    AdminID =
                    AdminId,
                    TableName = "Orders",
                    Action = "Delete",
                    TransitionAt = dt,
                    IP = ipAddress,
                });
                db.SaveChanges();
                TempData["msg"] = "s: Order Deleted Successfully";
            }

            catch (Exception)
            {

                // Because each step above saves on its own, an exception part way through keeps
                // the changes saved before it.
                TempData["msg"] = "e: Error Occurs";
            }
            return RedirectToAction("Index", "Orders");

        }

        /// <summary>
        /// Index2 imports orders from an uploaded Excel sheet, one row at a time. It returns a view
        /// with a summary and the rows whose SKU matched no book, or a JSON list of HTML error
        /// items when the upload is missing or not Excel.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Index2(HttpPostedFileBase FileUpload = null)
        {
            List<string> Errors = new List<string>();
            if (FileUpload != null)
            {

                // Only the two Excel MIME types reported for the upload are accepted. Anything
                // else gets the JSON error list.
                if (FileUpload.ContentType == "application/vnd.ms-excel" || FileUpload.ContentType == "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
                {
                    int b = 0;
                    int c = 0;
                    // The upload is saved under a fresh GUID name so that imports cannot overwrite
                    // each other's file. The copy is deleted after reading.
                    string fileName = Guid.NewGuid().ToString("N");
                    string serverPath = Server.MapPath("~/Content/File/");
                    FileUpload.SaveAs(serverPath + fileName);
                    string destinationFileName = serverPath + fileName;

                    List<Orders> o = new List<Orders>();
                    using (var stream = new FileStream(destinationFileName, FileMode.Open, FileAccess.Read))
                    {
                        IExcelDataReader excelDataReader = null;
                        try
                        {
                            // The binary .xls reader is tried first on the upload's own stream. If
                            // it throws, the OpenXml .xlsx reader reads the saved copy instead.
                            excelDataReader = ExcelReaderFactory.CreateBinaryReader(FileUpload.InputStream);
                        }
                        catch
                        {
                            excelDataReader = ExcelReaderFactory.CreateOpenXmlReader(stream); 
                        }
                        var dataSet = excelDataReader.AsDataSet();
                        var dataTable = dataSet.Tables[0];
                        // Row 0 is the header row and is dropped, so b counts data rows only.
                        dataTable.Rows.RemoveAt(0);
                        b = dataTable.Rows.Count;
                        
                        foreach (DataRow dataRow in dataTable.Rows)
                        {
                            try
                            {
                            ExcelViewl ex = new ExcelViewl();
                            // Columns are read by position: 0 sale type into local_sort_text1, 1
                            // order number, 2 order date, 3 ISBN, 4 title, 5 quantity, 6 amount, 7
                            // customer name. generate2 writes the same order.
                            ex.SKU = dataRow.ItemArray[3].ToString();
                            // The book is matched by isbn13 first and then by eisbn. On an eisbn
                            // match the SKU is replaced by the book's isbn13, so the order and the
                            // totals are keyed by isbn13.
                            var extFinder = db.book.AsNoTracking().Where(w => w.isbn13 == ex.SKU && w.is_delete == false).FirstOrDefault();
                            if (extFinder == null)
                            {
                                extFinder = db.book.AsNoTracking().Where(w => w.eisbn == ex.SKU && w.is_delete == false).FirstOrDefault();
                                if (extFinder != null)
                                {
                                    ex.SKU = extFinder.isbn13;
                                }
                            }
                            if (extFinder != null)
                            {
                                
                                Orders d = new Orders();
                                try
                                {
                                    
                                // The order belongs to the book's author, not to anything in the
                                // sheet.
                                d.auther_id = extFinder.auther_id;
                                d.order_number = dataRow.ItemArray[1].ToString();
                                d.sku = ex.SKU;
                                d.product = dataRow.ItemArray[4].ToString();
                                
                                d.quantity_ordered = String.IsNullOrEmpty(dataRow.ItemArray[5].ToString()) ? 0 : Convert.ToDouble(dataRow.ItemArray[5].ToString());
                                // Column 6 fills both total_price and total_cost. An empty cell
                                // gives 0, and text that does not parse throws into the catch
                                // below.
                                d.total_price = String.IsNullOrEmpty(dataRow.ItemArray[6].ToString()) ? 0 : Convert.ToDouble(dataRow.ItemArray[6].ToString());
                                d.total_cost = String.IsNullOrEmpty(dataRow.ItemArray[6].ToString()) ? 0 : Convert.ToDouble(dataRow.ItemArray[6].ToString());
                                d.date_created = dt;
                                d.Name = String.IsNullOrEmpty(dataRow.ItemArray[7].ToString()) ? "" : dataRow.ItemArray[7].ToString();
                                // An empty date cell falls back to dt. Otherwise
                                // Convert.ToDateTime parses the cell text.
                                d.order_date = String.IsNullOrEmpty(dataRow.ItemArray[2].ToString()) ? dt : Convert.ToDateTime(dataRow.ItemArray[2].ToString());
                                d.local_sort_text1 = String.IsNullOrEmpty(dataRow.ItemArray[0].ToString()) ? "" : dataRow.ItemArray[0].ToString();
                                d.is_delete = false;
                                d.date = dt;
                                // The order is saved at once so that d.id exists for the
                                // notification and so the catch can tell whether the order was
                                // stored.
                                db.Entry(d).State = System.Data.Entity.EntityState.Added;
                                db.Orders.Add(d);
                                db.SaveChanges();
                                // c counts imported orders and is lowered again if a later step
                                // for this row fails.
                                c++;

                                    string earn_order = d.local_sort_text1;
                                    string earn_book = extFinder.earnings_scheme;
                                    var sc1 = db.scheme_1.FirstOrDefault(s1 => s1.text.Contains(earn_order));
                                    int sc1_id = 0;
                                    if (sc1 != null) { sc1_id = sc1.id; }

                                    var sc2 = db.scheme_2.FirstOrDefault(s2 => s2.text.Contains(earn_book));
                                    int sc2_id = 0;
                                    if (sc2 != null) { sc2_id = sc2.id; }

                                    // The first choice is the Earnings row specific to this sku.
                                    // Failing that, the default row with the same scheme ids and a
                                    // null sku supplies the percentage. With neither, the
                                    // percentage is 0.
                                    var earning = db.Earnings.FirstOrDefault(er => er.id_scheme_1 == sc1_id && er.id_scheme_2 == sc2_id && er.sku == d.sku);

                                    var defaultEarning = db.Earnings.AsNoTracking().FirstOrDefault(df => df.id_scheme_1 == sc1_id && df.id_scheme_2 == sc2_id && df.sku == null);
                                    double? defaultValue = 0;
                                    if (defaultEarning != null)
                                    {
                                        defaultValue = defaultEarning.value;
                                    }
                                    if (earning == null)
                                    {
                                        // This placeholder is never saved. It only carries the
                                        // default percentage into the earn formula below.
                                        earning = new Earnings { value = defaultValue };
                                    }

                                    int autherId = Convert.ToInt32(extFinder.auther_id);
                                    var s = db.authers.Where(w => w.id == autherId).FirstOrDefault();
                                    if (s != null)
                                    {
                                        // The push goes to the author's stored fcm_token and
                                        // device_type with a fixed title and body.
                                        SendNotification(autherId, s.fcm_token, s.device_type, "order", d.sku, "New Order", "A new book has been sold.\n Click “View Details” for more information.", "");
                                    }

                                    double earn = 0.0;
                                    if (earning != null)
                                    {
                                        earn = Convert.ToDouble(((earning.value / 100) * d.total_price));
                                    }

                                    // Example: an order in February 2023 gets period 1 with y1
                                    // 2022 and y2 2023. An order in November 2023 gets period 1
                                    // with 2023 and 2024. An order in June 2023 gets period 2 with
                                    // 2023 and 2023.
                                    int m = d.order_date.Value.Month;
                                    int y1 = d.order_date.Value.Year;
                                    int y2 = d.order_date.Value.Year;
                                    int period = 0;
                                    if (m > 4 && m < 11)
                                    {
                                        period = 2;
                                        y2 = d.order_date.Value.Year;
                                    }
                                    else
                                    {
                                        period = 1;
                                        if (m > 10 || m == 12)
                                        {
                                            y1 = d.order_date.Value.Year;
                                            y2 = d.order_date.Value.Year + 1;
                                        }
                                        else
                                        {
                                            y1 = d.order_date.Value.Year - 1;
                                            y2 = d.order_date.Value.Year;
                                        }

                                    }
                                    string dateFrom = db.Periods.FirstOrDefault(p => p.id == period).date_from;
                                    string dateTo = db.Periods.FirstOrDefault(p => p.id == period).date_to;
                                    // A new period row's range is each year placed before the
                                    // Periods date_from or date_to text, then parsed with
                                    // Convert.ToDateTime.
                                    string start1 = y1 + dateFrom;
                                    string end2 = y2 + dateTo;
                                    // An existing unreset total that covers the order date is
                                    // increased by earn. Otherwise a new total is created for the
                                    // computed range, starting at earn.
                                    var tr = db.BookTotalForPeriod.FirstOrDefault(bt => bt.sku == d.sku && bt.from_date <= d.order_date && bt.to_date >= d.order_date && bt.is_reset == false);
                                    if (tr != null)
                                    {
                                        tr.total_earnings += earn;
                                        db.Entry(tr).State = System.Data.Entity.EntityState.Modified;
                                        db.SaveChanges();
                                    }
                                    else
                                    {
                                        BookTotalForPeriod t = new BookTotalForPeriod();
                                        t.is_reset = false;
                                        t.from_date = Convert.ToDateTime(start1);
                                        t.to_date = Convert.ToDateTime(end2);
                                        t.period_id = period;
                                        t.sku = d.sku;
                                        t.total_earnings = earn;

                                        db.BookTotalForPeriod.Add(t);
                                        db.SaveChanges();
                                    }
                                    // Same dt-based period and summing as in Delete, so the
                                    // author's total_last_period is rebuilt after each imported
                                    // row.
                                    int m2 = dt.Month;
                                    int year1p = dt.Year;
                                    int year2p = dt.Year;
                                    int p2 = 0;
                                    if (m2 > 4 && m2 < 11)
                                    {
                                        year1p = dt.Year - 1;
                                        year2p = dt.Year;
                                        p2 = 1;
                                    }
                                    else if (m2 > 10 && m2 <= 12)
                                    {
                                        year1p = dt.Year;
                                        year2p = dt.Year;
                                        p2 = 2;
                                    }
                                    else
                                    {
                                        year1p = dt.Year - 1;
                                        year2p = dt.Year - 1;
                                        p2 = 2;
                                    }

                                    double val1 = 0;
                                    var books = db.book.AsNoTracking().Where(w => w.auther_id == d.auther_id && w.is_delete == false).ToList();
                                    if (books.Count() > 0)
                                    {
                                        foreach (var lk in books)
                                        {
                                            var th = db.BookTotalForPeriod.AsNoTracking().Where(q => q.sku == lk.isbn13 && q.from_date.Value.Year <= year1p && q.to_date.Value.Year <= year2p && q.is_reset == false && q.period_id == p2).ToList();
                                            if (th.Count() > 0)
                                            {
                                                foreach (var op in th)
                                                {
                                                    val1 += Convert.ToDouble(op.total_earnings);
                                                }
                                            }
                                        }
                                    }
                                    // s was loaded with tracking on the earlier line, so setting
                                    // it Modified saves the new total.
                                    if (s != null)
                                    {
                                        s.total_last_period = val1;
                                        db.Entry(s).State = System.Data.Entity.EntityState.Modified;
                                        db.SaveChanges();
                                    }

                                    // The stored notification links to the new order id. It keeps
                                    // the sale type text in earning and the computed earn in
                                    // price.
                                    Notifications notif = new Notifications();
                                    notif.action = "order";
                                    notif.action_id = d.id;
                                    notif.auther_id = autherId;
                                    notif.earning = d.local_sort_text1;
                                    notif.is_read = false;
                                    notif.price = earn;
                                    notif.is_delete = false;
                                    notif.sku = d.sku;
                                    notif.title = "New Order";
                                    notif.order_number = d.order_number;
                                    notif.date = dt;
                                    db.Entry(notif).State = System.Data.Entity.EntityState.Added;
                                    db.Notifications.Add(notif);
                                    db.SaveChanges();

                                }
                                catch
                                {
                                    try
                                    {
                                        // If the order was already saved, it is marked for removal
                                        // and c is lowered. The removal is committed by the
                                        // SaveChanges of the Temp_Orders row below.
                                        if (d.id != 0)
                                        {
                                            db.Orders.Remove(d);
                                            c--;
                                        }
                                        Temp_Orders temp = new Temp_Orders();
                                        temp.order_number = dataRow.ItemArray[1].ToString();
                                        // The failed row is copied to Temp_Orders with hyphens
                                        // stripped from the raw SKU. If that also fails, the row
                                        // is dropped silently.
                                        temp.sku = dataRow.ItemArray[3].ToString().Replace("-", "");
                                        temp.product = dataRow.ItemArray[4].ToString();
                                        temp.quantity_ordered = String.IsNullOrEmpty(dataRow.ItemArray[5].ToString()) ? 0 : Convert.ToDouble(dataRow.ItemArray[5].ToString());
                                        temp.total_price = String.IsNullOrEmpty(dataRow.ItemArray[6].ToString()) ? 0 : Convert.ToDouble(dataRow.ItemArray[6].ToString());
                                        temp.date_created = dt;
                                        temp.order_date = String.IsNullOrEmpty(dataRow.ItemArray[2].ToString()) ? dt : Convert.ToDateTime(dataRow.ItemArray[2].ToString());
                                        temp.local_sort_text1 = String.IsNullOrEmpty(dataRow.ItemArray[0].ToString()) ? "" : dataRow.ItemArray[0].ToString();
                                        temp.is_delete = false;
                                        temp.date = dt;
                                        db.Entry(temp).State = System.Data.Entity.EntityState.Added;
                                        db.Temp_Orders.Add(temp);
                                        db.SaveChanges();
                                        }
                                        catch
                                        {

                                        }
                                }


                            }

                            else
                                    {
                                     
                                        try
                                        {
                                            // For a SKU with no book, the row goes to Temp_Orders
                                            // with the raw column 3 in category as well. If that
                                            // save fails, the row is skipped and left out of the
                                            // result list.
                                            Temp_Orders temp = new Temp_Orders();
                                            temp.order_number = dataRow.ItemArray[1].ToString();
                                            temp.sku = ex.SKU;
                                            temp.category= dataRow.ItemArray[3].ToString();
                                            temp.quantity_ordered = String.IsNullOrEmpty(dataRow.ItemArray[5].ToString()) ? 0 : Convert.ToDouble(dataRow.ItemArray[5].ToString());
                                            temp.total_price = String.IsNullOrEmpty(dataRow.ItemArray[6].ToString()) ? 0 : Convert.ToDouble(dataRow.ItemArray[6].ToString());
                                            temp.date_created = dt;
                                            temp.order_date = String.IsNullOrEmpty(dataRow.ItemArray[2].ToString()) ? dt : Convert.ToDateTime(dataRow.ItemArray[2].ToString());
                                            temp.local_sort_text1 = String.IsNullOrEmpty(dataRow.ItemArray[0].ToString()) ? "" : dataRow.ItemArray[0].ToString();
                                            temp.is_delete = false;
                                            temp.date = dt;
                                            db.Entry(temp).State = System.Data.Entity.EntityState.Added;
                                            db.Temp_Orders.Add(temp);
                                            db.SaveChanges();
                                        }
                                        catch
                                        {
                                            continue;
                                        }

                                        try
                                        {
                                            // Unmatched rows are also collected for the result
                                            // view and flagged cancelled. The column 2 date text
                                            // also fills date_shipped and company. A parse failure
                                            // here only drops the row from this list.
                                            o.Add(new Orders
                                            {
                                                order_number = dataRow.ItemArray[1].ToString(),
                                                sku = dataRow.ItemArray[3].ToString().Replace("-", ""),
                                                product = dataRow.ItemArray[4].ToString(),
                                                quantity_ordered = String.IsNullOrEmpty(dataRow.ItemArray[5].ToString()) ? 0 : Convert.ToDouble(dataRow.ItemArray[5].ToString()),
                                                quantity_shipped = String.IsNullOrEmpty(dataRow.ItemArray[5].ToString()) ? 0 : Convert.ToDouble(dataRow.ItemArray[5].ToString()),
                                                quantity_returned = String.IsNullOrEmpty(dataRow.ItemArray[5].ToString()) ? 0 : Convert.ToDouble(dataRow.ItemArray[5].ToString()),
                                                net_shipped = String.IsNullOrEmpty(dataRow.ItemArray[6].ToString()) ? 0 : Convert.ToDouble(dataRow.ItemArray[6].ToString()),
                                                total_price = String.IsNullOrEmpty(dataRow.ItemArray[6].ToString()) ? 0 : Convert.ToDouble(dataRow.ItemArray[6].ToString()),
                                                total_cost = String.IsNullOrEmpty(dataRow.ItemArray[6].ToString()) ? 0 : Convert.ToDouble(dataRow.ItemArray[6].ToString()),
                                                date_created = dt,
                                                date_shipped = String.IsNullOrEmpty(dataRow.ItemArray[2].ToString()) ? "" : dataRow.ItemArray[2].ToString(),
                                                Name = String.IsNullOrEmpty(dataRow.ItemArray[7].ToString()) ? "" : dataRow.ItemArray[7].ToString(),
                                                cancelled = true,
                                                company = dataRow.ItemArray[2].ToString(),
                                                local_sort_text1 = String.IsNullOrEmpty(dataRow.ItemArray[0].ToString()) ? "" : dataRow.ItemArray[0].ToString(),
                                                is_delete = false,
                                                order_date = String.IsNullOrEmpty(dataRow.ItemArray[2].ToString()) ? dt : Convert.ToDateTime(dataRow.ItemArray[2].ToString()),
                                                date = dt
                                            });
                                        }
                                        catch
                                        {

                                        }
                                    }
                                
                            }
                            catch (System.Data.Entity.Validation.DbEntityValidationException ex)
                            {
                                // On an entity validation error the row goes to Temp_Orders. Each
                                // property error is then written straight to the response, ahead
                                // of the rendered view.
                                try
                                {
                                    Temp_Orders temp = new Temp_Orders();
                                    temp.order_number = dataRow.ItemArray[1].ToString();
                                    temp.sku = dataRow.ItemArray[3].ToString().Replace("-", "");
                                    temp.product = dataRow.ItemArray[4].ToString();
                                    temp.quantity_ordered = String.IsNullOrEmpty(dataRow.ItemArray[5].ToString()) ? 0 : Convert.ToDouble(dataRow.ItemArray[5].ToString());
                                    temp.total_price = String.IsNullOrEmpty(dataRow.ItemArray[6].ToString()) ? 0 : Convert.ToDouble(dataRow.ItemArray[6].ToString());
                                    temp.date_created = dt;
                                    temp.order_date = String.IsNullOrEmpty(dataRow.ItemArray[2].ToString()) ? dt : Convert.ToDateTime(dataRow.ItemArray[2].ToString());
                                    temp.local_sort_text1 = String.IsNullOrEmpty(dataRow.ItemArray[0].ToString()) ? "" : dataRow.ItemArray[0].ToString();
                                    temp.is_delete = false;
                                    temp.date = dt;
                                    db.Entry(temp).State = System.Data.Entity.EntityState.Added;
                                    db.Temp_Orders.Add(temp);
                                    db.SaveChanges();
                                }
                                catch
                                {
                                    continue;
                                }

                                foreach (var validationErrors in ex.EntityValidationErrors)
                                {
                                    foreach (var validationError in validationErrors.ValidationErrors)
                                    {
                                        Response.Write("Property: " + validationError.PropertyName +
                                                            " Error: " + validationError.ErrorMessage);
                                    }
                                }
                            }
                        }
                        // The reader is closed inside the using block, before the file stream is
                        // released.
                        excelDataReader.Close();
                    }
                    // The saved copy can be deleted only after the using block has closed the
                    // stream.
                    if (System.IO.File.Exists(destinationFileName))
                    {
                        System.IO.File.Delete(destinationFileName);
                    }

                    ViewBag.vw = o;
                    // Example: "Added 8 records from 10 records" when two data rows matched no
                    // book or failed.
                    ViewBag.sum = "Added " + c + " records from " + b + " records";
                    // One log entry is written per import, however many rows were added.
                    db.Logs.Add(new Logs
                    {
                        AdminID = AdminId,
                        TableName = "Orders",
                        Action = "Import",
                        TransitionAt = dt,
                        IP = ipAddress,
                    });
                    db.SaveChanges();
                    TempData["msg"] = "s: Added successfully , Added " + c + " records from " + b + " records";
                    return View();

                }
                else
                {
                    // The errors are HTML list fragments wrapped in JSON for the client to insert.
                    Errors.Add("<ul>");
                    Errors.Add("<li>" + "Only Excel file format is allowed" + "</li>");
                    Errors.Add("</ul>");



                    return Json(Errors, JsonRequestBehavior.AllowGet);

                }
            }
            else
            {
                Errors.Add("<ul>");
                if (FileUpload == null)
                {
                    Errors.Add("<li>" + "Please choose Excel file" + "</li>");
                }

                Errors.Add("</ul>");
            }
            return Json(Errors, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns "name=title" for a book found by isbn13. An unknown isbn gives "=", and a book
        /// with no author id gives "=title". This lookup does not filter on is_delete.
        /// </summary>
        public string getAuthor(string id)
        {
            string name = "";
            string title = "";
            var book = db.book.AsNoTracking().Where(s => s.isbn13 == id).FirstOrDefault();
            if (book != null)
            {
                title = book.title;
                if (book.auther_id != 0 && book.auther_id != null)
                {
                    name = db.authers.AsNoTracking().Where(r => r.id == book.auther_id).FirstOrDefault().name;
                }
                else
                {
                    name = "";
                }
            }
            else
                name = "";

            return name + "=" + title;
        }

        /// <summary>
        /// Reads the first sheet of an Excel file into a DataTable through OLE DB: the Jet provider
        /// for .xls and the ACE provider for .xlsx. HDR=YES makes the first row the column names.
        /// </summary>
        private DataTable Import_To_Grid(string FilePath, string Extension, string isHDR)
        {
            string conStr = "";
            switch (Extension)
            {
                case ".xls": //Excel 97-03
                    conStr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Extended Properties='Excel 8.0;HDR=YES'";
                    break;
                case ".xlsx": //Excel 07
                    conStr = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};Extended Properties='Excel 8.0;HDR=YES'";
                    break;
            }
            // FilePath is placed into {0} of the chosen connection string.
            conStr = String.Format(conStr, FilePath, isHDR);
            OleDbConnection connExcel = new OleDbConnection(conStr);
            OleDbCommand cmdExcel = new OleDbCommand();
            OleDbDataAdapter oda = new OleDbDataAdapter();
            System.Data.DataTable dt = new System.Data.DataTable();
            cmdExcel.Connection = connExcel;

            //Get the name of First Sheet
            connExcel.Open();
            DataTable dtExcelSchema;
            // The schema table lists the workbook's sheets, and the first row's TABLE_NAME is
            // taken as the sheet to read.
            dtExcelSchema = connExcel.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
            string SheetName = dtExcelSchema.Rows[0]["TABLE_NAME"].ToString();
            connExcel.Close();

            //Read Data from First Sheet
            connExcel.Open();
            // Sheet names are put in brackets so the sheet name can be used as a table name in the
            // query.
            cmdExcel.CommandText = "SELECT * From [" + SheetName + "]";
            oda.SelectCommand = cmdExcel;
            oda.Fill(dt);
            connExcel.Close();
            return dt;
        }
        /// <summary>
        /// Holds one sheet row as strings. In this file only SKU is set: either the sheet value or,
        /// after an eisbn match, the book's isbn13.
        /// </summary>
        public class ExcelViewl
        {
            public string OrderNumber { get; set; }
            public string SKU { get; set; }
            public string Product { get; set; }
            public string Category { get; set; }
            public string QuantityOrdered { get; set; }
            public string QuantityShipped { get; set; }
            public string QuantityReturned { get; set; }
            public string NetShipped { get; set; }
            public string TotalPrice { get; set; }
            public string TotalCost { get; set; }
            public string GrossMargin { get; set; }
            public string OldGrossMargin { get; set; }
            public string DateCreated { get; set; }
            public string DateShipped { get; set; }
            public string Name { get; set; }
            public string Adjustment { get; set; }
            public string Cancelled { get; set; }
            public string Company { get; set; }
            public string ItemNumber { get; set; }
            public string OrderDate { get; set; }
            public string LocalSortText1 { get; set; }
            public string LocalSortText2 { get; set; }
            public string LocalSortText3 { get; set; }
            public string ShipCountry { get; set; }
            public string BalanceDue { get; set; }
            public string Comments { get; set; }

        }
        /// <summary>
        /// Wraps a single posted file as a model property.
        /// </summary>
        public class ImportExcel
        {

            public HttpPostedFileBase file { get; set; }

        }
        /// <summary>
        /// Add creates one order from the form and then runs the same steps as the import: save,
        /// notify, earnings, period total, author total, stored notification.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Add(string tit, string auth_sc, DateTime date, string sku, string ordnum, int qty, double amount)
        {
            if (ModelState.IsValid)
            {
                // The book must exist under the exact isbn13 as typed. The stored order sku has
                // hyphens removed, but the earnings lookup below still uses the sku as typed.
                var book = db.book.AsNoTracking().Where(b => b.isbn13 == sku && b.is_delete == false).FirstOrDefault();

                if (book != null)
                {
                    var order = new Orders();
                    order.date = dt;
                    order.product = tit;
                    order.auther_id = book.auther_id;
                    order.sku = sku.Replace("-", "");
                    order.order_date = date;
                    order.date_created = dt;
                    order.is_delete = false;
                    order.local_sort_text1 = auth_sc;
                    order.order_number = ordnum;
                    // qty fills all three quantity fields, and amount fills cost, price and
                    // net_shipped.
                    order.quantity_ordered = qty;
                    order.quantity_returned = qty;
                    order.quantity_shipped = qty;
                    order.total_cost = amount;
                    order.total_price = amount;
                    order.net_shipped = amount;
                    db.Orders.Add(order);
                    db.Logs.Add(new Logs
                    {
                        AdminID =
                        AdminId,
                        TableName = "Order",
                        Action = "Add",
                        TransitionAt = dt,
                        IP = ipAddress,
                    });
                    // The order and the log are saved together, so order.id is set before the
                    // notification that refers to it.
                    db.SaveChanges();




                    var autherId = Convert.ToInt32(book.auther_id);
                    var auther = db.authers.AsNoTracking().Where(w => w.id == autherId).FirstOrDefault();
                    if (auther != null)
                    {
                        SendNotification(autherId, auther.fcm_token, auther.device_type, "order", order.sku, "New Order", "A new book has been sold.\n Click “View Details” for more information.", "");
                    }


                    string earn_order = order.local_sort_text1;
                    string earn_book = book.earnings_scheme;
                    var sc1 = db.scheme_1.FirstOrDefault(s1 => s1.text.Contains(earn_order));
                    int sc1_id = 0;
                    if (sc1 != null) { sc1_id = sc1.id; }

                    var sc2 = db.scheme_2.FirstOrDefault(s2 => s2.text.Contains(earn_book));
                    int sc2_id = 0;
                    if (sc2 != null) { sc2_id = sc2.id; }

                    // Unlike the import, there is no fallback to a default row with a null sku.
                    // Without a sku-specific row, earn is 0.
                    var earning = db.Earnings.AsNoTracking().FirstOrDefault(er => er.id_scheme_1 == sc1_id && er.id_scheme_2 == sc2_id && er.sku == sku);

                    double earn = 0.0;
                    if (earning != null)
                    {
                        earn = Convert.ToDouble(((earning.value / 100) * order.total_price));
                    }

                    // Same month-to-period rule as the import: February 2023 gives period 1 with
                    // 2022 and 2023.
                    int m = order.order_date.Value.Month;
                    int y1 = order.order_date.Value.Year;
                    int y2 = order.order_date.Value.Year;
                    int period = 0;
                    if (m > 4 && m < 11)
                    {
                        period = 2;
                        y2 = order.order_date.Value.Year;
                    }
                    else
                    {
                        period = 1;
                        if (m > 10 || m == 12)
                        {
                            y1 = order.order_date.Value.Year;
                            y2 = order.order_date.Value.Year + 1;
                        }
                        else
                        {
                            y1 = order.order_date.Value.Year - 1;
                            y2 = order.order_date.Value.Year;
                        }

                    }
                    string dateFrom = db.Periods.FirstOrDefault(p => p.id == period).date_from;
                    string dateTo = db.Periods.FirstOrDefault(p => p.id == period).date_to;
                    string start1 = y1 + dateFrom;
                    string end2 = y2 + dateTo;
                    // tr is read with AsNoTracking, and setting it Modified attaches it so that
                    // the increase is saved.
                    var tr = db.BookTotalForPeriod.AsNoTracking().FirstOrDefault(bt => bt.sku == order.sku && bt.from_date <= order.order_date && bt.to_date >= order.order_date && bt.is_reset == false);
                    if (tr != null)
                    {
                        tr.total_earnings += earn;
                        db.Entry(tr).State = System.Data.Entity.EntityState.Modified;
                        db.SaveChanges();
                    }
                    else
                    {
                        BookTotalForPeriod t = new BookTotalForPeriod();
                        t.is_reset = false;
                        t.from_date = Convert.ToDateTime(start1);
                        t.to_date = Convert.ToDateTime(end2);
                        t.period_id = period;
                        t.sku = order.sku;
                        t.total_earnings = earn;

                        db.BookTotalForPeriod.Add(t);
                        db.SaveChanges();
                    }
                    // Same dt-based period and summing as in Delete and the import.
                    int m2 = dt.Month;
                    int year1p = dt.Year;
                    int year2p = dt.Year;
                    int p2 = 0;
                    if (m2 > 4 && m2 < 11)
                    {
                        year1p = dt.Year - 1;
                        year2p = dt.Year;
                        p2 = 1;
                    }
                    else if (m2 > 10 && m2 <= 12)
                    {
                        year1p = dt.Year;
                        year2p = dt.Year;
                        p2 = 2;
                    }
                    else
                    {
                        year1p = dt.Year - 1;
                        year2p = dt.Year - 1;
                        p2 = 2;
                    }

                    double val1 = 0;
                    var books = db.book.AsNoTracking().Where(w => w.auther_id == order.auther_id && w.is_delete == false).ToList();
                    if (books.Count() > 0)
                    {
                        foreach (var lk in books)
                        {
                            var th = db.BookTotalForPeriod.AsNoTracking().Where(q => q.sku == lk.isbn13 && q.from_date.Value.Year <= year1p && q.to_date.Value.Year <= year2p && q.is_reset == false && q.period_id == p2).ToList();
                            if (th.Count() > 0)
                            {
                                foreach (var op in th)
                                {
                                    val1 += Convert.ToDouble(op.total_earnings);
                                }
                            }
                        }
                    }
                    // The author is reloaded without tracking and attached as Modified to store
                    // the new total.
                    var s = db.authers.AsNoTracking().Where(q => q.id == order.auther_id).FirstOrDefault();
                    if (s != null)
                    {
                        s.total_last_period = val1;
                        db.Entry(s).State = System.Data.Entity.EntityState.Modified;
                        db.SaveChanges();
                    }
                    Notifications notif = new Notifications();
                    notif.action = "order";
                    notif.action_id = order.id;
                    notif.auther_id = autherId;
                    notif.earning = order.local_sort_text1;
                    notif.is_read = false;
                    notif.price = earn;
                    notif.is_delete = false;
                    notif.sku = order.sku;
                    notif.title = "New Order";
                    notif.order_number = order.order_number;
                    notif.date = dt;
                    db.Notifications.Add(notif);
                    db.SaveChanges();
                    TempData["msg"] = "s: Order Added Successfully";
                    // Success returns to the page that posted the form.
                    return Redirect(Request.UrlReferrer.ToString());
                }
                TempData["msg"] = "e: Book Not Exists";

            }
            else
                TempData["msg"] = "e: Please Enter All Fields";
            return Redirect(Request.UrlReferrer.ToString());


        }

        /// <summary>
        /// Lists Temp_Orders rows whose local_sort_text1 is null.
        /// </summary>
        public ActionResult show2()
        {
            var od = db.Temp_Orders.Where(r => r.local_sort_text1 == null).ToList();

            return View(od);
        }
        /// <summary>
        /// Builds an .xlsx file from the selected Temp_Orders rows. Its columns follow the
        /// positions that Index2 reads.
        /// </summary>
        public FileContentResult generate2(string Ids)
        {
            DataTable grid = new DataTable("Grid");
            grid.Columns.AddRange(new DataColumn[8] { new DataColumn("Sale Type", typeof(string)),
                                            new DataColumn("Invoice Number",typeof(string)),
                                            new DataColumn("Date",typeof(string)),
                                            new DataColumn("ISBN",typeof(string)),
                                            new DataColumn("Edition Title", typeof(string)),
                                            new DataColumn("Qty",typeof(double)),
                                            new DataColumn("Amt",typeof(double)),
                                            new DataColumn("Customer",typeof(string))});

            // Ids is a comma-separated list: "3,,5" gives [3, 5], and null gives an empty list and
            // a sheet with headers only. A non-numeric entry makes int.Parse throw.
            var ids = (Ids ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
            var ol = db.Temp_Orders.Where(r => ids.Contains(r.id)).ToList();
            foreach (var o in ol)
            {
                // The Customer column is written empty for every row.
                grid.Rows.Add(o.local_sort_text1, o.order_number, o.order_date, o.sku, o.product, o.quantity_ordered, o.total_price, "");
            }
            using (XLWorkbook wb = new XLWorkbook())
            {
                wb.Worksheets.Add(grid);
                using (MemoryStream stream = new MemoryStream())
                {
                    wb.SaveAs(stream);
                    // The file name ends with dt.Millisecond, a number from 0 to 999.
                    return File(stream.ToArray(), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", "Authors_" + dt.Millisecond + ".xlsx");
                }

            }
        }
    }
}
