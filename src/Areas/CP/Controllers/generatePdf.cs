/*
 * Renders the author "generate" view to PDF bytes with Rotativa and saves them under a month-named
 * folder in Content/Images/Original, returning the saved file name. buildPdf sets ViewBag values
 * before rendering, turns the user name into a file-name prefix with getValidString, and calls
 * CreateMonthlyFolder before writing.
 */
using System;
using System.IO;
using System.Runtime.Remoting.Contexts;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using Rotativa;
using Rotativa.MVC;
using System.Web.UI.WebControls;
using System.Data.Entity;

using System.Data.SqlClient;

namespace tormeRia.Areas.CP.Controllers
{
    /// <summary>
    /// Flat shape joining a period earnings row with an author's name and email and a book title.
    /// </summary>
    public class BookTotalPeriodWithAutherAndBook
    {
        public int id { get; set; }
        public Nullable<int> period_id { get; set; }
        public Nullable<System.DateTime> from_date { get; set; }
        public Nullable<System.DateTime> to_date { get; set; }
        public string sku { get; set; }
        public Nullable<double> total_earnings { get; set; }
        public Nullable<bool> is_reset { get; set; }
        public Nullable<int> authorId { get; set; }

        public string name { get; set; }
        public string email { get; set; }
        public string title { get; set; }
    }
   

    [Authorize]
    public class pdfController : Controller
    {


        // GET: CP/pdf
        public string buildPdf(int? autherId,string userName)
        {
            // UTC is used, so near a month boundary the folder can differ from local time.
            var today = DateTime.UtcNow;
          

            ViewBag.uid = autherId;
            ViewBag.lang = "en";
            ViewBag.id = autherId;
             
            var pdf = new PartialViewAsPdf("~/Areas/CP/Views/Authers/generate.cshtml");
            byte[] applicationPDFData = pdf.BuildPdf(ControllerContext);
            var path = getValidString(userName);
            // The month is not zero-padded, so month 3 yields "3_" followed by the year.
            var monthly = today.Month+"_"+today.Year;
            // Must precede WriteAllBytes, which does not create missing directories.
            CreateMonthlyFolder(monthly);

            // A null autherId gives an empty string here, and the same user and author within a
            // month overwrite the earlier file.
            string file_name = path + "_" + autherId.ToString() + ".pdf";
            System.IO.File.WriteAllBytes(Server.MapPath("~/Content/Images/Original/" + monthly + "/" + file_name), applicationPDFData);
            return file_name;
        }
        public void CreateMonthlyFolder(string UploadsFolder)
        {
            string path = Server.MapPath("~/Content/Images/Original/" + UploadsFolder);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }
        public string getValidString(string name)
        {
            // Null or empty names yield an empty prefix.
            string path = "";
            if (!string.IsNullOrEmpty(name))
            {
                // Example: "A. Smith, Jr" becomes "A._Smith,_Jr" after the space swap, then
                // "A_Smith_Jr" once commas and dots are removed.
                path = name.Replace('/', '_').Replace('\\', '_').Replace(" ", "_").Replace(",", "").Replace(";", "").Replace(".", "").Replace("@", "").Replace("%", "").Replace("(", "").Replace(")", "");
                foreach (char invalid in Path.GetInvalidFileNameChars())
                {
                    path = path.Replace(invalid, '_');
                }
            }
            return path;
        }
    }
}
