/*
 * Checks outgoing mail and statement PDFs against what reaches Site.Mail and the disk. Attachments
 * are named by file and taken from Content/Images/Original, a name that climbs out of that folder
 * must fail without sending mail, and SendEmail must send only on POST. The PDF test needs
 * sign-in, expects the file name back in the response, and reads the file from a month_year
 * folder, checking its signature and its text through pdftotext.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace CP.Tests
{
    public class MailAndPdfTests
    {
        [Fact]
        public void MessageToAnAuthorArrivesWithItsAttachment()
        {
            var id = Site.Author("Mail Author", Site.Unique("97806"));
            var file = Site.Unique("note") + ".txt";
            // The attachment must sit in Content/Images/Original, since SendMsg is given only its
            // file name.
            File.WriteAllText(Path.Combine(Site.SiteDir, "Content/Images/Original", file), "attached words");
            var site = Site.SignedIn();
            var subject = Site.Unique("Subject ");
            site.Post("/CP/Admin/Preview/" + id, "/CP/Admin/SendMsg", "toEmail", "Mail.Author@author.example", "subject", subject, "msg", "Hello", "file", file);
            // Only the mail from this subject onward is searched; if the subject is missing,
            // IndexOf gives -1 and Substring throws ArgumentOutOfRangeException.
            var mail = Site.Mail.Substring(Site.Mail.IndexOf(subject));
            Assert.Contains(file, mail);
            // The attachment body is expected as Base64 of its UTF-8 bytes.
            Assert.Contains(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("attached words")), mail);
            var invite = Site.Unique("Invite ");
            site.Post("/CP/Admin/Preview/" + id, "/CP/Admin/SendInvite", "toEmail", "Mail.Author@author.example", "subject", invite, "msg", "Join");
            Assert.Contains("Subject: " + invite, Site.Mail);
            var outside = Site.Unique("Outside ");
            // ../../Web.config points outside the attachment folder, so the request must fail and
            // no mail with this subject may be sent.
            site.Post("/CP/Admin/Preview/" + id, "/CP/Admin/SendMsg", "toEmail", "Mail.Author@author.example", "subject", outside, "msg", "x", "file", "../../Web.config");
            Assert.NotEqual(200, site.Status);
            Assert.DoesNotContain(outside, Site.Mail);
            var linked = Site.Unique("Linked ");
            // SendEmail by GET must send nothing, which the last assertion checks against the POST
            // below.
            site.Get("/CP/Home/SendEmail?email=someone@author.example&bdy=Hi&subject=" + linked);
            var plain = Site.Unique("Plain ");
            site.Post("/CP/Admin/Preview/" + id, "/CP/Home/SendEmail", "email", "someone@author.example", "bdy", "Hi", "subject", plain);
            Assert.Contains("Subject: " + plain, Site.Mail);
            Assert.DoesNotContain(linked, Site.Mail);
        }

        [Fact]
        public void StatementPdfHoldsTheAuthorsName()
        {
            var isbn = Site.Unique("97807");
            var id = Site.Author("Statement Author", isbn);
            Site.Sql("INSERT INTO BookTotalForPeriod (period_id, from_date, to_date, sku, total_earnings, is_reset) VALUES (2, '2025-05-01 00:00:00', '2025-10-31 00:00:00', @p0, 12.5, 0)", isbn);
            var anonymous = new Site();
            anonymous.Get("/CP/pdf/buildPdf?autherId=" + id + "&userName=Statement%20Author");
            Assert.StartsWith("/Account/Login", anonymous.Location);
            var name = Site.SignedIn().Get("/CP/pdf/buildPdf?autherId=" + id + "&userName=Statement%20Author");
            Assert.Equal("Statement_Author_" + id + ".pdf", name);
            // The folder is the current UTC month and year, the month without a leading zero, so
            // month 5 gives 5_ followed by the year.
            var path = Path.Combine(Site.SiteDir, "Content/Images/Original", DateTime.UtcNow.Month + "_" + DateTime.UtcNow.Year, name);
            Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(path), 0, 4));
            // pdftotext with - as its output writes the text to stdout, so the author's name and
            // the 12.5 earnings from the inserted row must appear in it.
            var text = Process.Start(new ProcessStartInfo("pdftotext", "\"" + path + "\" -") { UseShellExecute = false, RedirectStandardOutput = true }).StandardOutput.ReadToEnd();
            Assert.Contains("Statement Author", text);
            Assert.Contains("12.5", text);
        }
    }
}
