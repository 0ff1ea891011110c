/*
 * Drives the control panel's admin pages through a signed-in Site and checks both the rendered
 * pages and, with direct SQL, what was stored. AddAdmin creates each test's admin with the
 * password first-pw and permission link 1, and later assertions start from these. The tests cover
 * list search and paging, editing with validation, password change and reset, soft delete with a
 * log entry, replacing permission links, author preview and the encry/decr round trip. Expected
 * messages carry an s: prefix for success and e: for errors.
 */
using System;
using Xunit;

namespace CP.Tests
{
    public class AdminTests
    {
        /// <summary>Adds an admin through Admin/Add; returns its ID.</summary>
        static long AddAdmin(Site site, string email, string name = "Some Admin")
        {
            site.Post("/CP/Admin/Add", "/CP/Admin/Add", "Name", name, "Email", email, "Mobile", "555", "Address", "Road 2", "Password", "first-pw", "linkId", "1");
            // Unboxing to long needs the ID to come back as a long, and any other boxed type
            // throws InvalidCastException.
            return (long)Site.Sql("SELECT ID FROM admin WHERE Email = @p0", email);
        }

        [Fact]
        public void TheListSearchesAndPagesAndHidesAdminTwo()
        {
            var site = Site.SignedIn();
            var name = Site.Unique("Findme");
            // The unique name is both the admin's name and the start of its email, so the q search
            // below matches this admin and not the second one.
            AddAdmin(site, name + "@cp.example", name);
            var other = Site.Unique("other") + "@cp.example";
            AddAdmin(site, other);
            var page = site.Get("/CP/Admin/Index?q=" + name);
            Assert.Contains(name + "@cp.example", page);
            Assert.DoesNotContain(other, page);
            // With len=1 each page holds one row, and the two admins just added guarantee a second
            // page, hence a PageId=2 link.
            page = site.Get("/CP/Admin/Index?len=1");
            Assert.Contains("PageId=2", page);
            Assert.DoesNotContain(Site.AdminEmail, site.Get("/CP/Admin/Index?len=0"));
        }

        [Fact]
        public void EditSavesTheFieldsAndANewPassword()
        {
            var site = Site.SignedIn();
            var email = Site.Unique("edit") + "@cp.example";
            var id = AddAdmin(site, email);
            // linkId 2 is posted in place of the link 1 that AddAdmin gave.
            var page = site.Post("/CP/Admin/Edit/" + id, "/CP/Admin/Edit", "ID", id.ToString(), "Email", email, "Name", "Edited Name", "Mobile", "777", "Address", "New Road", "Password", "", "linkId", "2");
            Assert.Equal("s: Data Saved Successfully", Site.Msg(page));
            Assert.Equal("Edited Name|777|New Road", Site.Sql("SELECT Name || '|' || Mobile || '|' || Address FROM admin WHERE ID = @p0", id));
            // Count takes the query's first value, so this asserts that the stored link is now 2.
            Assert.Equal(2, Site.Count("SELECT LinkID FROM AdminLinks WHERE AdminID = @p0", id));
            page = site.Post("/CP/Admin/Edit/" + id, "/CP/Admin/Edit", "ID", id.ToString(), "Email", email, "Name", "N", "Mobile", "7", "Password", "12345", "linkId", "2");
            Assert.Equal("e: Passwords must be at least 6 characters.", Site.Msg(page));
            site.Post("/CP/Admin/Edit/" + id, "/CP/Admin/Edit", "ID", id.ToString(), "Email", email, "Name", "Edited Name", "Mobile", "777", "Password", "second-pw", "linkId", "2");
            // The encry endpoint gives the stored form of a password, so equality proves that
            // second-pw was saved.
            Assert.Equal(site.Get("/CP/Admin/encry?str=second-pw"), Site.Sql("SELECT Password FROM admin WHERE ID = @p0", id));
            Site.SignedIn(email, "second-pw");
            page = site.Post("/CP/Admin/Edit/" + id, "/CP/Admin/Edit", "ID", id.ToString(), "Email", email, "Name", "X", "Mobile", "123456789012345");
            // Fifteen digits exceed the 14-digit limit, and the page then returns to this admin's
            // edit page in either the Edit?id=N or the Edit/N form, which the Replace below makes
            // comparable.
            Assert.Equal("e: Mobile Must has at most 14 digit", Site.Msg(page));
            Assert.Equal("/CP/Admin/Edit/" + id, site.Location.Replace("?id=", "/"));
        }

        [Fact]
        public void ChangeAndResetPasswordTakeEffect()
        {
            var site = Site.SignedIn();
            var email = Site.Unique("pw") + "@cp.example";
            AddAdmin(site, email);
            var userId = (string)Site.Sql("SELECT AspNetUserId FROM admin WHERE Email = @p0", email);
            // ChangePassword is reached by GET with the old and new passwords in the query, and
            // success lands on a page that links to the Logs list.
            Assert.Contains("href=\"/CP/Logs/Index\"", site.Get("/CP/Admin/ChangePassword?UserId=" + userId + "&OldPassword=first-pw&NewPassword=changed-pw"));
            Assert.Equal(site.Get("/CP/Admin/encry?str=changed-pw"), Site.Sql("SELECT Password FROM admin WHERE Email = @p0", email));
            Site.SignedIn(email, "changed-pw");
            Assert.Contains("href=\"/CP/Logs/Index\"", site.Post("/CP/Admin/Add", "/CP/Admin/ResetPassword", "Id", userId, "password", "reset-pw"));
            // A two-character reset must be refused, which the next line checks by finding
            // reset-pw still stored.
            site.Post("/CP/Admin/Add", "/CP/Admin/ResetPassword", "Id", userId, "password", "12");
            Assert.Equal(site.Get("/CP/Admin/encry?str=reset-pw"), Site.Sql("SELECT Password FROM admin WHERE Email = @p0", email));
            Site.SignedIn(email, "reset-pw");
            // A fresh, signed-out Site shows that the earlier password changed-pw no longer logs
            // in.
            Assert.Contains("Invalid login attempt.", new Site().SignIn(email, "changed-pw"));
        }

        [Fact]
        public void DeleteIsSoftAndLogged()
        {
            var site = Site.SignedIn();
            var email = Site.Unique("del") + "@cp.example";
            var id = AddAdmin(site, email);
            var page = site.Post("/CP/Admin/Index", "/CP/Admin/Delete/" + id);
            Assert.Equal("s: Deleted Successfully", Site.Msg(page));
            Assert.DoesNotContain(email, page);
            // Delete only sets IsDelete, so the row stays but leaves the list, and the newest Logs
            // row for Admin records the action.
            Assert.Equal(true, Site.Sql("SELECT IsDelete FROM admin WHERE ID = @p0", id));
            Assert.Equal("Delete", Site.Sql("SELECT Action FROM Logs WHERE TableName = 'Admin' ORDER BY ID DESC LIMIT 1"));
            Assert.Equal("e: Error in Link", Site.Msg(site.Post("/CP/Admin/Index", "/CP/Admin/Delete")));
        }

        [Fact]
        public void PermissionReplacesTheLinks()
        {
            var site = Site.SignedIn();
            var id = AddAdmin(site, Site.Unique("perm") + "@cp.example");
            var page = site.Post("/CP/Admin/Permission/" + id, "/CP/Admin/Permission", "Id", id.ToString(), "linkId", "4", "linkId", "5");
            Assert.Equal("s: Saved Successfully", Site.Msg(page));
            // group_concat over LinkIDs ordered in the subquery gives 4,5 only if link 1 from
            // AddAdmin was removed and both new links were stored.
            Assert.Equal("4,5", Site.Sql("SELECT group_concat(LinkID) FROM (SELECT LinkID FROM AdminLinks WHERE AdminID = @p0 ORDER BY LinkID)", id));
            // Posting no linkId at all must remove every link of this admin.
            site.Post("/CP/Admin/Permission/" + id, "/CP/Admin/Permission", "Id", id.ToString());
            Assert.Equal(0, Site.Count("SELECT count(*) FROM AdminLinks WHERE AdminID = @p0", id));
            Assert.Equal("e: Error Link", Site.Msg(site.Get("/CP/Admin/Permission/999999")));
        }

        [Fact]
        public void PreviewShowsAnAuthorOrSaysItIsMissing()
        {
            var id = Site.Author("Preview Author", Site.Unique("97805"));
            var site = Site.SignedIn();
            Assert.Contains("Preview Author", site.Get("/CP/Admin/Preview/" + id));
            Assert.Equal("e: Auther Not Exists", Site.Msg(site.Get("/CP/Admin/Preview/999999", "/CP/Home/dashboard")));
        }

        [Fact]
        public void EncryptAndDecryptRoundTrip()
        {
            var site = Site.SignedIn();
            // EscapeDataString keeps the space and the plus intact in the query, where an
            // unescaped + would be decoded to a space.
            var secret = site.Get("/CP/Admin/encry?str=" + Uri.EscapeDataString("pa ss+word"));
            Assert.NotEqual("pa ss+word", secret);
            Assert.Equal("pa ss+word", site.Get("/CP/Admin/decr?eStr=" + Uri.EscapeDataString(secret)));
        }
    }
}
