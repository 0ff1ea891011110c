/*
 * Shared base for the authorized CP-area controllers. It opens one entity context per controller,
 * resolves the signed-in user to an admin record during Initialize, and hands the context and the
 * admin to views through ViewBag. When that lookup fails, Initialize stores a redirect from
 * gotologin, and OnActionExecuting later swaps it in for the action's result. Initialize must
 * therefore run first, and the two share the loginResult field. The class also carries helpers for
 * symmetric string encryption, push notifications over an HTTP endpoint, SMTP mail with an
 * optional attachment kept inside the original-images folder, and resizing an original into thumb,
 * medium and large JPEG copies.
 */
using tormeRia.Models;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;

namespace tormeRia.Areas.CP.Controllers
{
    /// <summary>
    /// Initialize still runs before this filter rejects an anonymous request, which is why
    /// Initialize checks IsAuthenticated itself.
    /// </summary>
    [Authorize]
    public class BaseController : Controller
    {
        /// <summary>
        /// One context per controller instance; views reach it through ViewBag.db, so they must
        /// finish with it before Dispose releases it.
        /// </summary>
        protected NS_EllavioEntities db = new NS_EllavioEntities();
        protected string lang = "en";
        /// <summary>
        /// Set in Initialize from the admin row linked to the signed-in user; stays 0 and null when
        /// the request is not authenticated.
        /// </summary>
        protected int AdminId;
        protected admin admin1;
        protected int RowsPerPage = 10;
        protected string ipAddress;
        /// <summary>
        /// Written only by Initialize and read by OnActionExecuting; when it is non-null, the
        /// requested action is replaced by this redirect.
        /// </summary>
        private ActionResult loginResult;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                db.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// OWIN authentication for the current request, used by gotologin to clear the application
        /// cookie.
        /// </summary>
        private Microsoft.Owin.Security.IAuthenticationManager AuthenticationManager
        {
            get
            {
                return HttpContext.GetOwinContext().Authentication;
            }
        }

        /// <summary>
        /// encry and decr are a matched pair: both pass the same fixed key to passwordEncrypt and
        /// passwordDecrypt, so output of one round-trips through the other.
        /// </summary>
        public string encry(string str)
        {
            string key = "encryptionkey";
            return passwordEncrypt(str, key);
        }
        /// <summary>
        /// Called without an argument, decr decrypts its built-in default ciphertext.
        /// </summary>
        public string decr(string eStr = "kqVxQYOy6+KWD5SG6VzhnOl6Q8Ps0uM0p59mOnbE5gM=")
        {

            string key = "encryptionkey";
            return passwordDecrypt(eStr, key);
        }

        /// <summary>
        /// Encrypts the UTF-16 bytes of inText with AES and returns Base64. The same text and key
        /// always give the same output, because the key and IV both come from the key with a fixed
        /// salt.
        /// </summary>
        public static string passwordEncrypt(string inText, string key)
        {
            byte[] src = Encoding.Unicode.GetBytes(inText);
            using (Aes aes = Aes.Create())
            {
                // The key is drawn first (32 bytes) and the IV next (16 bytes) from one derivation
                // stream; passwordDecrypt must draw in the same order, or it gets a different key
                // and IV.
                var deriveBytes = new Rfc2898DeriveBytes(key, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
                aes.Key = deriveBytes.GetBytes(32);
                aes.IV = deriveBytes.GetBytes(16);
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(memoryStream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(src, 0, src.Length);
                        // Closing the CryptoStream writes the final padded block; reading
                        // memoryStream before this would lose the tail of the ciphertext.
                        cs.Close();
                    }
                    inText = Convert.ToBase64String(memoryStream.ToArray());
                }
            }
            return inText;
        }

        public static string passwordDecrypt(string cryptTxt, string key)
        {
            // Base64 '+' turns into a space when the value passes through URL decoding, so spaces
            // are mapped back before decoding.
            cryptTxt = cryptTxt.Replace(" ", "+");
            byte[] src = Convert.FromBase64String(cryptTxt);
            using (Aes aes = Aes.Create())
            {
                var deriveBytes = new Rfc2898DeriveBytes(key, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
                aes.Key = deriveBytes.GetBytes(32);
                aes.IV = deriveBytes.GetBytes(16);
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(memoryStream, aes.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(src, 0, src.Length);
                        // Close checks the padding, so a wrong key or damaged ciphertext throws a
                        // CryptographicException here rather than returning text.
                        cs.Close();
                    }
                    // Decoded as UTF-16 to mirror Encoding.Unicode in passwordEncrypt.
                    cryptTxt = Encoding.Unicode.GetString(memoryStream.ToArray());
                }
            }
            return cryptTxt;
        }

        /// <summary>
        /// Captured once when the controller is created, so every use within one request sees the
        /// same UTC time.
        /// </summary>
        public DateTime dt = DateTime.UtcNow;

        /// <summary>
        /// Runs before any action. It loads the admin for the signed-in user and sets ViewBag data,
        /// or leaves a login redirect in loginResult for OnActionExecuting to apply.
        /// </summary>
        protected override void Initialize(System.Web.Routing.RequestContext requestContext)
        {
            try
            {
                base.Initialize(requestContext);

                // pass menu and other needed data to the view using ViewBag
                ViewBag.db = db;


                if (User.Identity.IsAuthenticated)
                {
                    // The identity name is matched against the Email column, so the login name has
                    // to be the email address.
                    var user = db.AspNetUsers.Where(x => x.Email == User.Identity.Name).FirstOrDefault();
                    if (user != null)
                    {
                        // Links are loaded eagerly so views can read admin1.Links without further
                        // queries.
                        admin1 = db.admin.Include("Links").Where(x => x.AspNetUserId == user.Id).FirstOrDefault();
                        ViewBag.Admin = admin1;

                        ViewBag.User = admin1;
                        // If the user has no admin row, admin1 is null and this line throws, which
                        // sends the request through the catch to the login redirect.
                        AdminId = admin1.ID;

                        // A forwarding proxy's header wins over the socket address; the header is
                        // stored as it arrives, which may be a comma-separated list.
                        ipAddress = Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
                        if (string.IsNullOrEmpty(ipAddress))
                        {
                            ipAddress = Request.ServerVariables["REMOTE_ADDR"];
                        }

                    }
                    else
                    {
                        loginResult = gotologin();
                        TempData["msg"] = "e: Error Occurs";
                    }
                }
            }
            catch (Exception)
            {
                // Any failure during setup, including a database error or a missing admin row,
                // ends in sign-out and a redirect with an error message in TempData.
                loginResult = gotologin();
                TempData["msg"] = "e: Error Occurs";
            }
        }
        /// <summary>
        /// Assigning filterContext.Result stops the action from running, so a failed Initialize
        /// never reaches action code.
        /// </summary>
        protected override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            if (loginResult != null)
            {
                filterContext.Result = loginResult;
            }
            base.OnActionExecuting(filterContext);
        }
        /// <summary>
        /// Clears both forms authentication and the OWIN "ApplicationCookie" cookie before
        /// redirecting, so the user cannot slip back in on either one.
        /// </summary>
        public ActionResult gotologin()
        {
            System.Web.Security.FormsAuthentication.SignOut();
            AuthenticationManager.SignOut("ApplicationCookie");
            return Redirect("/Account/Login");
        }

        //Push Notification
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult SendNotification(int userId, string deviceId, string deviceOS, string Action, string ActionId, string title, string message, string img)
        {
            // Both values travel as request headers on every push, in the Authorization and Sender
            // headers below.
            var serverKey = "YOUR_FCM_SERVER_KEY";
            var senderId = "YOUR_FCM_SENDER_ID";
            // A null or empty deviceId sends nothing and still reports success.
            if (deviceId != null && deviceId != "")
            {

                var tRequest = WebRequest.Create(System.Web.Configuration.WebConfigurationManager.AppSettings["FcmSendUrl"]);
                tRequest.Method = "post";
                tRequest.ContentType = "application/json";

                // Only "android" takes this branch; any other deviceOS value, including null, gets
                // the badge payload below.
                if (deviceOS == "android")
                {
                    var payload = new { to = deviceId, data = new { message = message, title = title, image = img, sound = "default", action = Action, actionid = ActionId }, priority = "high" };

                    var byteArray = Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(payload));


                    tRequest.Headers.Add(string.Format("Authorization: key={0}", serverKey));

                    tRequest.Headers.Add(string.Format("Sender: id={0}", senderId));

                    tRequest.ContentLength = byteArray.Length;

                    using (var dataStream = tRequest.GetRequestStream())
                    {
                        dataStream.Write(byteArray, 0, byteArray.Length);

                        using (var tResponse = tRequest.GetResponse())
                        {
                            using (var responseStream = tResponse.GetResponseStream())
                            {
                                using (var tReader = new System.IO.StreamReader(responseStream))
                                {
                                    tReader.ReadToEnd();
                                    // The response body is read and discarded, and success is
                                    // reported whatever it contains; an HTTP error status makes
                                    // GetResponse throw a WebException, which leaves the action
                                    // unhandled.
                                    return Json(new { status = 0, msg = "success" }, JsonRequestBehavior.AllowGet);
                                }
                            }
                        }
                    }


                }
                else
                {

                    // The badge counts the user's unread notifications plus the one being sent:
                    // with 3 unread rows, badge is 4.
                    var Count = db.Notifications.Where(x => x.auther_id == userId && x.is_read == false).Count();
                    var payload = new { to = deviceId, data = new { message = message, title = title, image = img, sound = "default", badge = Count + 1, action = Action, actionid = ActionId }, priority = "high" };
                    var byteArray = Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(payload));

                    tRequest.Headers.Add(string.Format("Authorization: key={0}", serverKey));

                    tRequest.Headers.Add(string.Format("Sender: id={0}", senderId));

                    tRequest.ContentLength = byteArray.Length;

                    using (var dataStream = tRequest.GetRequestStream())
                    {
                        dataStream.Write(byteArray, 0, byteArray.Length);

                        using (var tResponse = tRequest.GetResponse())
                        {
                            using (var responseStream = tResponse.GetResponseStream())
                            {
                                using (var tReader = new System.IO.StreamReader(responseStream))
                                {
                                    tReader.ReadToEnd();
                                    return Json(new { status = 0, msg = "success" }, JsonRequestBehavior.AllowGet);

                                }
                            }
                        }
                    }
                }

            }
            // Reached only when deviceId is empty, since both send branches return earlier.
            return Json(new { status = 0, msg = "success" }, JsonRequestBehavior.AllowGet);

        }

        //SendEmail
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult SendEmail(string email, string subject, string bdy, string emm = "noreply@sender.example")
        {
            // Sends one HTML mail and reports failure as status 1 rather than throwing.
            try
            {
                var sendGridApiKey = "YOUR_SENDGRID_API_KEY";
                MailMessage mail = new MailMessage(emm, email);
                mail.From = new MailAddress(emm, "Ellavio");
                mail.Subject = subject;
                // bdy is placed inside a div as it stands and sent as the only view, in HTML.
                mail.AlternateViews.Add(AlternateView.CreateAlternateViewFromString("<div>" + bdy + "</div>", null, "text/html"));

                // With no arguments, SmtpClient takes host and port from the application's mail
                // settings; only the credentials are set here.
                SmtpClient smtp = new SmtpClient();
                smtp.Credentials = new NetworkCredential("apikey", sendGridApiKey);
                smtp.Send(mail);
            }
            catch { return Json(new { status = 1, msg = "error" }, JsonRequestBehavior.AllowGet); }
            // Success returns a null JSON body while failure returns status 1, so callers tell
            // them apart by that difference.
            return Json(null, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Reads Image from the Original folder and writes JPEG copies under the same name to
        /// Thumb, Medium and Large, keeping the aspect ratio with integer math.
        /// </summary>
        protected void ResizeOriginalImage(string Image)
        {
            using (System.Drawing.Image image =
                    // Starting image
                    System.Drawing.Image.FromFile(Server.MapPath("/Content/Images/Original/" + Image)))
            {
                int newWidth = 200;
                // The thumbnail is always 200 wide, even if that enlarges a small image: a
                // 1000x600 original gives 200x120.
                int newHeight = image.Height * newWidth / image.Width;

                using (System.Drawing.Bitmap resizedImage = new System.Drawing.Bitmap(image, newWidth, newHeight))
                {
                    resizedImage.Save(Server.MapPath("/Content/Images/Thumb/" + Image),
                              System.Drawing.Imaging.ImageFormat.Jpeg);
                }
                // Medium and large are capped at the original width, so they never upscale: a
                // 400x300 original gives 400x300 for both, while 1000x600 gives 500x300 and
                // 750x450.
                newWidth = 500;
                if(image.Width<newWidth)
                {
                    newWidth = image.Width;
                }
                    newHeight = image.Height * newWidth / image.Width;

                    using (System.Drawing.Bitmap resizedImage = new System.Drawing.Bitmap(image, newWidth, newHeight))
                {
                    resizedImage.Save(Server.MapPath("/Content/Images/Medium/" + Image),
                              System.Drawing.Imaging.ImageFormat.Jpeg);
                }

                newWidth = 750;
                if (image.Width < newWidth)
                {
                    newWidth = image.Width;
                }
                    newHeight = image.Height * newWidth / image.Width;

                    using (System.Drawing.Bitmap resizedImage = new System.Drawing.Bitmap(image, newWidth, newHeight))
                {
                    resizedImage.Save(Server.MapPath("/Content/Images/Large/" + Image),
                              System.Drawing.Imaging.ImageFormat.Jpeg);
                }
            }
        }

        /// <summary>
        /// Resolves file under the Original folder and returns the full path. It throws a 400
        /// HttpException when the resolved path falls outside that folder, as with "../web.config".
        /// </summary>
        private string MapOriginalImagePath(string file)
        {
            const string folder = "/Content/Images/Original/";
            // The trailing separator stops a sibling folder that shares the prefix, such as one
            // named Original2, from passing the StartsWith check.
            var baseDir = Path.GetFullPath(Server.MapPath(folder)).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(Server.MapPath(folder + file));
            if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
            {
                throw new HttpException(400, "Invalid file name.");
            }
            return fullPath;
        }

        /// <summary>
        /// Input validation is off so that msg may carry HTML. The method returns nothing, so any
        /// send or path error surfaces as an unhandled exception.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [ValidateInput(enableValidation:false)]
        public void SendMsg(string toEmail, string subject, string msg, string file = null, string emm = "noreply@sender.example")
        {
            var sendGridApiKey = "YOUR_SENDGRID_API_KEY";
            MailMessage mail = new MailMessage(emm, toEmail);
            mail.From = new MailAddress(emm, "Ellavio");
            mail.Subject = subject;
            mail.AlternateViews.Add(AlternateView.CreateAlternateViewFromString("<div>" + msg + "</div>", null, "text/html"));

            if(file!=null)
            {
                // Every attachment path goes through MapOriginalImagePath, so only files inside
                // the Original folder can be attached.
                mail.Attachments.Add(new Attachment(MapOriginalImagePath(file)));
            }

            SmtpClient smtp = new SmtpClient();
            smtp.Credentials = new NetworkCredential("apikey", sendGridApiKey);
            // Disposing the attachments closes the attached file's handle once the send is done or
            // has failed.
            using (smtp)
            using (mail.Attachments)
            using (mail)
            {
                smtp.Send(mail);
            }
        }

        /// <summary>
        /// Same steps as SendMsg, with the same folder check on the attachment and the same
        /// disposal of the file handle after sending.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [ValidateInput(enableValidation: false)]
        public void SendInvite(string toEmail, string subject, string msg, string file = null, string emm = "noreply@sender.example")
        {
            var sendGridApiKey = "YOUR_SENDGRID_API_KEY";
            MailMessage mail = new MailMessage(emm, toEmail);
            mail.From = new MailAddress(emm, "Ellavio");
            mail.Subject = subject;
            mail.AlternateViews.Add(AlternateView.CreateAlternateViewFromString("<div>" + msg + "</div>", null, "text/html"));

            if (file != null)
            {
                mail.Attachments.Add(new Attachment(MapOriginalImagePath(file)));
            }

            SmtpClient smtp = new SmtpClient();
            smtp.Credentials = new NetworkCredential("apikey", sendGridApiKey);
            using (smtp)
            using (mail.Attachments)
            using (mail)
            {
                smtp.Send(mail);
            }
        }
    }
}
