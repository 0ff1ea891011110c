/*
 * Manages control-panel admin accounts: a paged, searchable list, creation, editing, soft
 * deletion, link permissions and password changes. Each account lives twice, as an ASP.NET
 * Identity user reached through UserManager and as a db.admin row joined to it by AspNetUserId.
 * The write actions call Identity first and touch the row only when it succeeds, then store encry
 * of the password and add a Logs entry. Add, Edit and Permission rewrite link permissions the same
 * way: they remove every current link, attach each posted linkId, then call SaveChanges once.
 * Outcomes reach the next page through TempData["msg"] with an "s:" or "e:" prefix, followed by a
 * redirect.
 */
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using Microsoft.AspNet.Identity.Owin;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Security.Claims;
using System.Threading.Tasks;
using System.Web;
using System.Web.Hosting;
using System.Web.Mvc;
using tormeRia.Models;
using Rotativa;
using ClosedXML.Excel;

namespace tormeRia.Areas.CP.Controllers
{
    public class AdminController : BaseController
    {

        /// <summary>
        /// Every RandomString call shares this one instance, so successive calls draw from one
        /// sequence instead of from fresh instances seeded close together.
        /// </summary>
        private static Random random = new Random();

        #region Constructor

        /// <summary>
        /// Nothing in this class assigns these fields because their setters are private, so the
        /// getters below fall back to the OWIN context.
        /// </summary>
        private ApplicationSignInManager _signInManager;
        private ApplicationUserManager _userManager;
        public ApplicationUserManager UserManager
        {
            get
            {
                // Returns the per-request ApplicationUserManager registered in the OWIN context
                // when no instance was assigned.
                return _userManager ?? HttpContext.GetOwinContext().GetUserManager<ApplicationUserManager>();
            }
            private set
            {
                _userManager = value;
            }
        }

        public ApplicationSignInManager SignInManager
        {
            get
            {
                // ChangePassword and ResetPassword use the sign-in manager to sign the current
                // user in again after their own password changes.
                return _signInManager ?? HttpContext.GetOwinContext().Get<ApplicationSignInManager>();
            }
            private set
            {
                _signInManager = value;
            }
        }



        #endregion


        // GET: Admin
        public ActionResult Index(string sortOrder, int len = 20, string q = "", int PageId = 1)
        {
            // Counts non-deleted admins that match q in name, mobile, email or address, always
            // leaving out the row with ID 2.
            int TotalRows = (from x in db.admin where x.IsDelete == false && x.ID != 2 && (x.Name.Contains(q) || x.Mobile.Contains(q) || x.Email.Contains(q) || x.Address.Contains(q)) orderby x.ID descending select x).Count();
            // Rounds up, so 45 rows at len 20 give ceiling(2.25) = 3 pages, and len 0 means one
            // page. With no matching rows PageCount is 0, so the check below resets any PageId to
            // 1.
            int PageCount = len == 0 ? 1 : (int)Math.Ceiling((float)TotalRows / len);
            // An out-of-range page number falls back to the first page instead of yielding an
            // empty slice.
            if (PageId < 1 || PageId > PageCount) PageId = 1;
            // For example, PageId 3 with len 20 skips 40 rows.
            int Skip = len * (PageId - 1);
            ViewBag.PageId = PageId;
            ViewBag.PageCount = PageCount;
            // The view appends page numbers to this base, so the search term carries across pages.
            ViewBag.BaseURL = "/CP/Admin/?q=" + q;
            // Ordering by ID descending puts the newest first and gives Skip and Take a stable
            // order.
            var items = (from x in db.admin where x.IsDelete == false && x.ID != 2 && (x.Name.Contains(q) || x.Mobile.Contains(q) || x.Email.Contains(q) || x.Address.Contains(q)) orderby x.ID descending select x).Skip(Skip).Take(len);
            // Take(0) would return no rows, so len 0 swaps in the same query without paging.
            if (len == 0)
            {
                items = (from x in db.admin where x.IsDelete == false && x.ID != 2 && (x.Name.Contains(q) || x.Mobile.Contains(q) || x.Email.Contains(q) || x.Address.Contains(q)) orderby x.ID descending select x);

            }


            ViewBag.q = q;
            return View(items.ToList());
        }


        public ActionResult Preview(int id)
        {
            // Reads db.authers, not db.admin, and ignores rows marked is_delete.
            var Auther = db.authers.Where(x => x.is_delete == false && x.id == id).FirstOrDefault();
            if (Auther != null)
            {
                return View(Auther);
            }
            else
            {
                TempData["msg"] = "e: Auther Not Exists";
                if (Request.UrlReferrer != null)
                    return Redirect(Request.UrlReferrer.ToString());
                else
                    return RedirectToAction("index", "Admin");
            }

        }


        #region Add / Edit

        /// <summary>
        /// Get Add View
        /// </summary>
        /// <returns></returns>
        public ActionResult Add()
        {
            return View();
        }

        public static string RandomString(int length)
        {
            const string chars = "ey_AaBbCcDdEeFfGgHhIiJgKkLlMmNnOoPpQqRrSsTtUuVvWwXxYyZz0123456789";
            return new string(Enumerable.Repeat(chars, length)
              .Select(s => s[random.Next(s.Length)]).ToArray());
        }

        /// <summary>
        /// Save Add Data
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<ActionResult> Add(admin a, int[] linkId, HttpPostedFileBase img)
        {
            if (ModelState.IsValid)
            {
                if (a.Mobile.Length <= 14)
                {
                    // Refuses an email already held by a non-deleted admin before any Identity
                    // user is created.
                    if (db.admin.Where(x => x.IsDelete == false && x.Email == a.Email).Count() > 0)
                    {
                        TempData["msg"] = "e: Admin Already Exists";
                        return Redirect(this.Request.UrlReferrer.ToString());
                    }
                    // The Identity user name and email are both the admin's email, which is why
                    // later password actions compare user.Email with User.Identity.Name.
                    var user = new ApplicationUser { UserName = a.Email, Email = a.Email };

                    // Identity's validators run here, so a rejected password stops the add before
                    // any admin row is written.
                    var result = await UserManager.CreateAsync(user, a.Password);

                    if (result.Succeeded)
                    {
                        string code = RandomString(150);

                        //insert new user in database with my customer properties
                        var admin = new admin();
                        admin.Date = dt;
                        admin.Name = a.Name;
                        admin.Address = a.Address;
                        admin.Mobile = a.Mobile;
                        admin.Email = a.Email;
                        // AspNetUserId is the link that Edit, ChangePassword and ResetPassword use
                        // to find this row from an Identity user id.
                        admin.AspNetUserId = user.Id;
                        admin.Active = true;
                        admin.Username = a.Email;
                        admin.IsDelete = false;
                        // Edit later passes decr of this stored value as the current password to
                        // ChangePasswordAsync, so it must always match the Identity password.
                        admin.Password = encry(a.Password);
                        db.admin.Add(admin);
                        // AdminId is the admin performing the action, not the account being
                        // created.
                        db.Logs.Add(new Logs { AdminID = AdminId, TableName = "Admin", Action = "Add", TransitionAt = dt, IP = ipAddress });
                        // This save assigns admin.ID, which the link step below needs to find the
                        // new row.
                        db.SaveChanges();
                        SendEmail(admin.Email, "Ellavio New Admin", "Welcome " + admin.Name + "Your Account Reistered Successfully , Sign In Data To Ellavio Control Panel <br> Email : " + admin.Email + " ,  Password : " + a.Password + "  <br> Thank's" , "notify@mail.example");

                        // Links

                        try
                        {
                            // The account was just created, so clearing its links removes nothing;
                            // the loop below sets the chosen links.
                            var newAdmin = db.admin.Find(admin.ID);
                            var oldLink = newAdmin.Links.ToList();
                            foreach (var item in oldLink)
                            {
                                newAdmin.Links.Remove(item);
                            }
                            // A null linkId is treated as an empty selection.
                            foreach (var item in linkId ?? new int[0])
                            {
                                var link = db.Links.Find(item);
                                newAdmin.Links.Add(link);
                            }
                            // If this step fails, the admin row and Identity user are already
                            // saved; only the link assignment is lost.
                            db.SaveChanges();
                            TempData["msg"] = "s: Saved Successfully";
                        }
                        catch
                        {
                            TempData["msg"] = "e: Error Occurs ";
                            return Redirect(this.Request.UrlReferrer.ToString());
                        }
                        // Replaces the "Saved Successfully" message set above, so the user sees
                        // "Added Successfully".
                        TempData["msg"] = "s: Added Successfully";
                        return Redirect(this.Request.UrlReferrer.ToString());
                    }
                    else
                    {
                        string all = "";
                        // Joins the Identity errors into one message; errors A and B give "e: A,
                        // B, ".
                        foreach (string item in result.Errors)
                        {
                            all = all + item + ", ";
                        }
                        TempData["msg"] = "e: " + all;
                        return Redirect(this.Request.UrlReferrer.ToString());

                    }
                }
                else
                    TempData["msg"] = "e: Mobile Must has at most 14 digit";
            }
            else
            {
                TempData["msg"] = "e: Please Enter All Fields";
            }


            // Reached when the model is invalid or the mobile is too long; the message is already
            // set.
            return Redirect(this.Request.UrlReferrer.ToString());
        }

        // Add Error For Input Fields when validation typing

        private void AddErrors(IdentityResult result)
        {
            // Each Identity error goes into ModelState under the empty key, which marks it as a
            // model-level error rather than one tied to a field.
            foreach (var error in result.Errors)
            {
                ModelState.AddModelError("", error);
            }
        }




        public ActionResult Edit(int id)
        {
            // EditObj is null when no row has this id; this lookup does not exclude soft-deleted
            // rows.
            var EditObj = db.admin.Where(w => w.ID == id).FirstOrDefault();
            return View(EditObj);
        }


        /// <summary>
        /// Save Edit Data
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<ActionResult> Edit(admin a, int[] linkId)
        {

            // Name is the only field that must be present on edit.
            if (a.Name != null)
            {
                if (a.Mobile.Length <= 14)
                {
                    // Finds the row by the posted Email among non-deleted admins, not by a.ID, so
                    // Email acts as the key and is never changed here.
                    var itemFromDB = db.admin.Where(x => x.IsDelete == false && x.Email == a.Email).FirstOrDefault();
                    itemFromDB.Name = a.Name;
                    itemFromDB.Mobile = a.Mobile;
                    itemFromDB.Address = a.Address;

                    // An empty password field leaves the password unchanged.
                    if (!string.IsNullOrEmpty(a.Password))
                    {
                        // decr of the stored value supplies the current password, so the editor
                        // never types the old one. Identity still checks it against its own hash.
                        var result = await UserManager.ChangePasswordAsync(itemFromDB.AspNetUserId, decr(itemFromDB.Password), a.Password);

                        if (result.Succeeded)
                        {
                            var EditObj = db.admin.Where(f => f.AspNetUserId == itemFromDB.AspNetUserId && f.IsDelete == false).FirstOrDefault();
                            EditObj.Password = encry(a.Password);
                            // Besides the new password, this save also commits the Name, Mobile
                            // and Address changes already made on the tracked itemFromDB.
                            db.SaveChanges();
                        }
                        else
                        {
                            TempData["msg"] = "e: " + string.Join(", ", result.Errors);
                            // Returns before any SaveChanges runs, so nothing edited in this
                            // request is stored.
                            return Redirect("/CP/Admin/Edit?id=" + a.ID);
                        }
                    }

                    // Include("Links") loads the current permission set so the removals below are
                    // tracked.
                    var newAdmin = db.admin.Include("Links").Where(x => x.ID == itemFromDB.ID).FirstOrDefault();
                    var oldLink = newAdmin.Links.ToList();
                    foreach (var item in oldLink)
                    {
                        newAdmin.Links.Remove(item);
                    }
                    foreach (var item in linkId ?? new int[0])
                    {
                        var link = db.Links.Find(item);
                        newAdmin.Links.Add(link);
                    }
                    db.Logs.Add(new Logs { AdminID = AdminId, TableName = "Admin", Action = "Edit", TransitionAt = dt, IP = ipAddress });
                    // One save commits the field changes, the new link set and the log entry
                    // together.
                    db.SaveChanges();
                    TempData["msg"] = "s: Data Saved Successfully";

                }
                else
                {
                    TempData["msg"] = "e: Mobile Must has at most 14 digit";
                    return Redirect("/CP/Admin/Edit?id=" + a.ID);

                }

            }
            else
            {
                TempData["msg"] = "e: You must Enter Name";
                return Redirect("/CP/Admin/Edit?id=" + a.ID);
            }
            return RedirectToAction("Index", "Admin");
        }

        /// <summary>
        /// Identity checks OldPassword itself. On failure the action just redirects, leaving the
        /// admin row untouched.
        /// </summary>
        public async Task<ActionResult> ChangePassword(string UserId, string OldPassword, string NewPassword)
        {
            var result = await UserManager.ChangePasswordAsync(UserId, OldPassword, NewPassword);

            if (result.Succeeded)
            {
                var user = await UserManager.FindByIdAsync(UserId);
                // Because the user name equals the email, this detects that the signed-in admin
                // changed their own password.
                if (user != null && user.Email == User.Identity.Name)
                {
                    // Signing in again issues a new cookie, so the current session stays valid
                    // after the password change.
                    await SignInManager.SignInAsync(user, isPersistent: false, rememberBrowser: false);
                }
                var EditObj = db.admin.Where(f => f.AspNetUserId == UserId && f.IsDelete == false).FirstOrDefault();
                // Keeps the stored encry value in step so that Edit's decr step supplies the right
                // current password.
                EditObj.Password = encry(NewPassword);
                db.SaveChanges();
            }

            return RedirectToAction("Index", "Admin");
        }


        #endregion

        #region Delete

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Delete(int? id)
        {
            // A null id matches no row, so the check below covers both a missing id and an unknown
            // one.
            var admin = db.admin.Where(e => e.ID == id).FirstOrDefault();
            if (id == null || admin == null)
            {
                TempData["msg"] = "e: Error in Link";
                return RedirectToAction("index", "Admin");
            }
            // Soft delete: the row stays but is dropped by every IsDelete == false filter. The
            // Identity user is not touched here.
            admin.IsDelete = true;
            admin.Active = false;
            db.Logs.Add(new Logs { AdminID = AdminId, TableName = "Admin", Action = "Delete", TransitionAt = dt, IP = ipAddress });
            db.SaveChanges();
            TempData["msg"] = "s: Deleted Successfully";
            if (Request.UrlReferrer != null)
                return Redirect(Request.UrlReferrer.ToString());
            else
                return RedirectToAction("index", "Admin");
        }

        #endregion

        #region Permission

        public ActionResult Permission(int? id)
        {
            ViewBag.lang = lang;
            if (id == null)
            {
                TempData["msg"] = "e: Error Link";
                return RedirectToAction("Index", "Admin");
            }
            admin admin = db.admin.Find(id);
            if (admin == null)
            {
                TempData["msg"] = "e: Error Link";
                return RedirectToAction("Index", "Admin");
            }
            // Only links with Show set to true are offered for assignment.
            List<Links> LnkLst = (from l in db.Links where l.Show == true select l).ToList();
            ViewBag.LinkList = LnkLst;
            return View(admin);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Permission(int Id, int[] linkId)
        {
            ViewBag.lang = lang;
            try
            {
                // An unknown Id makes admin null, which throws in the next line; the catch turns
                // that into the error message.
                var admin = db.admin.Include("Links").Where(x => x.ID == Id).FirstOrDefault();
                var oldLink = admin.Links.ToList();
                foreach (var item in oldLink)
                {
                    admin.Links.Remove(item);
                }
                foreach (var item in linkId ?? new int[0])
                {
                    var link = db.Links.Find(item);
                    admin.Links.Add(link);
                }
                db.SaveChanges();
                TempData["msg"] = "s: Saved Successfully";
            }
            catch
            {
                TempData["msg"] = "e: Error Occurs ";
            }
            // Calls the GET action directly instead of redirecting, so the same request renders
            // the Permission view with the admin and LinkList reloaded.
            return Permission(Id);
        }
        #endregion

        #region Reset Password
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<ActionResult> ResetPassword(string Id, string password)
        {
            // Validating first means RemovePasswordAsync never runs for a password that
            // AddPasswordAsync would reject, so the account is not left without a password.
            var result = await UserManager.PasswordValidator.ValidateAsync(password);
            if (result.Succeeded)
            {
                await UserManager.RemovePasswordAsync(Id);
                // From here on, result holds the outcome of adding the new password.
                result = await UserManager.AddPasswordAsync(Id, password);
            }
            if (result.Succeeded)
            {
                var user = await UserManager.FindByIdAsync(Id);
                if (user != null && user.Email == User.Identity.Name)
                {
                    await SignInManager.SignInAsync(user, isPersistent: false, rememberBrowser: false);
                }
                var EditObj = db.admin.Where(f => f.AspNetUserId == Id && f.IsDelete == false).FirstOrDefault();
                EditObj.Password = encry(password);
                db.SaveChanges();
                return RedirectToAction("Index", "Admin");
            }
            // Validation or add failures are copied into ModelState before the redirect.
            AddErrors(result);
            return RedirectToAction("Index", "Admin");
        }
        #endregion
    }
}
