/*
 * Tests the settings screens. A setting value and an email template are edited, added and
 * soft-deleted through the forms and then read back from the database. A slider image is uploaded
 * and checked at three resized widths, and uploads that are not raster images are refused.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace CP.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsAndEmailTemplatesAreEdited()
        {
            var site = Site.SignedIn();
            Assert.Contains("E-mail signature", site.Get("/CP/Settings/Index"));
            var value = Site.Unique("value-");
            // Posts to Edit with the id and label of setting 6, then reads the stored value back.
            site.Post("/CP/Settings/Edit/6", "/CP/Settings/Edit", "id", "6", "text", "E-mail signature", "value", value);
            Assert.Equal(value, Site.Sql("SELECT value FROM settings WHERE id = 6"));
            var name = Site.Unique("Template ");
            Assert.Equal("s: Added Successfuly", Site.Msg(site.Post("/CP/Settings/AddTemp", "/CP/Settings/AddTemp", "name", name, "subject", "Hi", "message", "<b>Body</b>")));
            var id = Site.Sql("SELECT id FROM EmailTemplate WHERE name = @p0", name);
            Assert.Contains(name, site.Get("/CP/Settings/Index"));
            // The edit form names its fields title and msg, unlike subject and message on the add
            // form.
            site.Post("/CP/Settings/EditTemp/" + id, "/CP/Settings/EditTemp", "id", id.ToString(), "name", name, "title", "New subject", "msg", "<i>New</i>");
            Assert.Equal("New subject <i>New</i>", Site.Sql("SELECT title || ' ' || msg FROM EmailTemplate WHERE id = @p0", id));
            // Deleting sets is_delete instead of removing the row, and the template then
            // disappears from the list.
            site.Post("/CP/Settings/Index", "/CP/Settings/DeleteTemp/" + id);
            Assert.Equal(true, Site.Sql("SELECT is_delete FROM EmailTemplate WHERE id = @p0", id));
            Assert.DoesNotContain(name, site.Get("/CP/Settings/Index"));
            Assert.Equal("e: Error Link", Site.Msg(site.Post("/CP/Settings/Index", "/CP/Settings/DeleteTemp/999999")));
        }

        [Fact]
        public void SliderImageIsSavedAndResized()
        {
            var id = Site.Sql("INSERT INTO Slider (title, description, is_delete) VALUES ('Old', 'Old text', 0); SELECT last_insert_rowid();");
            byte[] png;
            // A blank 1000 by 400 PNG, wider than every resized width checked below.
            using (var bitmap = new Bitmap(1000, 400))
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                png = stream.ToArray();
            }
            var site = Site.SignedIn();
            var page = site.Upload("/CP/Sliders/Edit/" + id, "/CP/Sliders/Edit", "img", "pic.png", "image/png", png, "id", id.ToString(), "title", "New", "description", "New text");
            Assert.Equal("s: Data Saved Successfully", Site.Msg(page));
            var image = (string)Site.Sql("SELECT title || '|' || image FROM Slider WHERE id = @p0", id);
            Assert.StartsWith("New|", image);
            // Drops the 'New|' prefix, leaving the stored image file name.
            image = image.Substring(4);
            // Each entry pairs a folder under Content/Images with the width its copy must have.
            foreach (var size in new[] { "Thumb:200", "Medium:500", "Large:750" })
            {
                using (var resized = Image.FromFile(Path.Combine(Site.SiteDir, "Content/Images", size.Split(':')[0], image)))
                    Assert.Equal(int.Parse(size.Split(':')[1]), resized.Width);
            }
            Assert.Contains("/Content/Images/Thumb/" + image, site.Get("/CP/Sliders/Index"));
            page = site.Upload("/CP/Sliders/Edit/" + id, "/CP/Sliders/Edit", "img", "a.txt", "text/plain", new byte[] { 65 }, "id", id.ToString(), "title", "T", "description", "D");
            Assert.Equal("e: Please Enter Correct Image", Site.Msg(page));
            // An SVG sent with an image type must be refused too, and no .svg file may be left in
            // the Original folder.
            page = site.Upload("/CP/Sliders/Edit/" + id, "/CP/Sliders/Edit", "img", "logo.svg", "image/svg+xml", System.Text.Encoding.UTF8.GetBytes("<svg xmlns=\"http://www.w3.org/2000/svg\"/>"), "id", id.ToString(), "title", "T", "description", "D");
            Assert.Equal("e: Please Enter Correct Image", Site.Msg(page));
            Assert.Empty(Directory.GetFiles(Path.Combine(Site.SiteDir, "Content/Images/Original"), "*.svg"));
        }
    }
}
