/*
 * Admin actions for sliders: a list, an add form, and an edit form with its POST handler. The POST
 * copies title and description onto the stored slider. It may replace the image after checking the
 * MIME type and the extension, saving the upload under a GUID name in the Original images folder
 * and passing that name to the inherited ResizeOriginalImage. It then logs the edit and saves.
 */
using tormeRia.Models;
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace tormeRia.Areas.CP.Controllers
{
    public class SlidersController : BaseController
    {
        public ActionResult Index()
        {
            var s = db.Slider.ToList();

            return View(s);
        }
        public ActionResult Add()
        {
            return View();
        }
        public ActionResult Edit(int id)
        {
            var a = db.Slider.Where(w => w.id == id).FirstOrDefault();

            return View(a);
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit(Slider s, HttpPostedFileBase img)
        {
            try
            {

                var a = db.Slider.Where(x => x.id == s.id).FirstOrDefault();
                if (a != null)
                {
                    a.description = s.description;
                    a.title = s.title;
                    // Any edit also clears is_delete, so saving a soft-deleted slider restores it.
                    a.is_delete = false;

                    if (img != null)
                    {
                        // Both checks must pass: the MIME type must contain "image" and the
                        // lowercased extension must be listed. For example, "photo.PNG" yields
                        // ".png" and is accepted.
                        if (img.ContentType.Contains("image") && new[] { ".jpg", ".jpeg", ".png", ".gif", ".bmp" }.Contains(System.IO.Path.GetExtension(img.FileName).ToLower()))
                        {
                            // A GUID name keeps uploads from overwriting each other and keeps the
                            // original extension as sent.
                            s.image = Guid.NewGuid() + System.IO.Path.GetExtension(img.FileName);
                            img.SaveAs(Server.MapPath("/Content/Images/Original/" + s.image));
                            ResizeOriginalImage(s.image);
                        }
                        else
                        {
                            TempData["msg"] = "e: Please Enter Correct Image";
                            // A rejected upload returns to the referring page without saving
                            // anything.
                            return Redirect(Request.UrlReferrer.ToString());
                        }
                    }


                    
                    // Without an upload, a.image changes only if the posted model already carries
                    // an image name.
                    if (s != null && !string.IsNullOrEmpty(s.image))
                    {
                        a.image = s.image;
                    }

                }
                else { TempData["msg"] = "e: Error Data"; return RedirectToAction("Index", "Sliders"); }

                db.Logs.Add(new Logs() { AdminID = AdminId, TableName = "Sliders", Action = "Edit", TransitionAt = dt, IP = ipAddress });
                db.SaveChanges();
                TempData["msg"] = "s: Data Saved Successfully";
            }
            catch
            {
                TempData["msg"] = "e: Error Occurs , Try again ,Please ";
            }
            return RedirectToAction("Index", "Sliders");
        }

    }
}
