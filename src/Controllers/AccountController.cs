using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using Microsoft.AspNet.Identity.Owin;
using tormeRia.Models;

namespace tormeRia.Controllers
{
    /// <summary>
    /// The sign-in page (Startup.cs's LoginPath).
    /// </summary>
    public class AccountController : Controller
    {
        public ApplicationSignInManager SignInManager
        {
            get
            {
                return HttpContext.GetOwinContext().Get<ApplicationSignInManager>();
            }
        }

        [AllowAnonymous]
        public ActionResult Login(string returnUrl)
        {
            ViewBag.ReturnUrl = returnUrl;
            return View();
        }

        [HttpPost]
        [AllowAnonymous]
        [ValidateAntiForgeryToken]
        public async Task<ActionResult> Login(LoginViewModel model, string returnUrl)
        {
            // Set before validation so that a redisplayed form still carries returnUrl.
            ViewBag.ReturnUrl = returnUrl;
            if (!ModelState.IsValid)
            {
                return View(model);
            }
            // The email is passed as the user name, so an account needs its UserName equal to its
            // email to sign in here. Every wrong password counts toward lockout.
            var result = await SignInManager.PasswordSignInAsync(model.Email, model.Password, isPersistent: false, shouldLockout: true);
            switch (result)
            {
                case SignInStatus.Success:
                    // A null, empty or off-site returnUrl falls back to /CP, so a crafted link
                    // cannot send the user elsewhere after sign-in.
                    return Url.IsLocalUrl(returnUrl) ? Redirect(returnUrl) : Redirect("/CP");
                case SignInStatus.LockedOut:
                    ModelState.AddModelError("", "This account is locked out, try again later.");
                    return View(model);
                default:
                    ModelState.AddModelError("", "Invalid login attempt.");
                    return View(model);
            }
        }
    }
}
