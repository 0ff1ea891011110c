/*
 * Tests signing in and out through Site. The seeded admin reaches the dashboard, and wrong or
 * empty credentials stay on the login page. Signing out or removing the account ends access, five
 * failed attempts lock an account, and adding an admin sends a welcome mail and allows that admin
 * to sign in.
 */
using Xunit;

namespace CP.Tests
{
    public class SignInTests
    {
        [Fact]
        public void SeededAdminSignsInAndReachesTheDashboard()
        {
            var site = Site.SignedIn();
            Assert.Contains("Dashboard", site.Get("/CP/Home/dashboard"));
            // No redirect happened, so Location is still the requested path.
            Assert.Equal("/CP/Home/dashboard", site.Location);
        }

        [Fact]
        public void WrongPasswordOrEmptyFieldStaysOnTheLoginPage()
        {
            var site = new Site();
            Assert.Contains("Invalid login attempt.", site.SignIn("nobody@cp.example", "whatever"));
            Assert.StartsWith("/Account/Login", site.Location);
            // An empty password fails the required-field check.
            Assert.Contains("The Password field is required.", site.SignIn(Site.AdminEmail, ""));
            // A failed sign-in grants no access, so the dashboard redirects to login.
            site.Get("/CP/Home/dashboard");
            Assert.StartsWith("/Account/Login", site.Location);
        }

        [Fact]
        public void SignOutEndsAccess()
        {
            var site = Site.SignedIn();
            site.Get("/CP/Home/SignOut");
            site.Get("/CP/Admin/Index");
            Assert.StartsWith("/Account/Login?ReturnUrl=", site.Location);
            site = Site.SignedIn();
            // gotologin also ends the session, just as SignOut does.
            site.Get("/CP/Logs/gotologin");
            site.Get("/CP/Home/dashboard");
            Assert.StartsWith("/Account/Login?ReturnUrl=", site.Location);
            var email = Site.Unique("gone") + "@cp.example";
            Site.SignedIn().Post("/CP/Admin/Add", "/CP/Admin/Add", "Name", "Gone", "Email", email, "Mobile", "1", "Address", "a", "Password", "secret1");
            // The account is removed from the database after it is created, so its password no
            // longer gets in and the login page shows without a ReturnUrl.
            Site.Sql("DELETE FROM admin WHERE Email = @p0", email);
            site.SignIn(email, "secret1");
            Assert.Equal("/Account/Login", site.Location);
        }

        [Fact]
        public void FiveWrongPasswordsLockTheAccountOut()
        {
            var email = Site.Unique("lock") + "@cp.example";
            var admin = Site.SignedIn();
            admin.Post("/CP/Admin/Add", "/CP/Admin/Add", "Name", "Lock", "Email", email, "Mobile", "1", "Address", "a", "Password", "secret1", "linkId", "1");
            var site = new Site();
            // The first four wrong passwords only fail. The fifth locks the account, after which
            // even the right password is refused.
            for (int i = 0; i < 4; i++) Assert.Contains("Invalid login attempt.", site.SignIn(email, "wrong!"));
            Assert.Contains("locked out", site.SignIn(email, "wrong!"));
            Assert.Contains("locked out", site.SignIn(email, "secret1"));
        }

        [Fact]
        public void AddedAdminGetsTheWelcomeMailAndSignsIn()
        {
            var email = Site.Unique("new") + "@cp.example";
            var admin = Site.SignedIn();
            var page = admin.Post("/CP/Admin/Add", "/CP/Admin/Add", "Name", "New Admin", "Email", email, "Mobile", "12345", "Address", "Street 1", "Password", "secret1", "linkId", "1", "linkId", "3");
            Assert.Equal("s: Added Successfully", Site.Msg(page));
            // Each linkId posted becomes one AdminLinks row, two here.
            Assert.Equal(2, Site.Count("SELECT count(*) FROM AdminLinks l JOIN admin a ON a.ID = l.AdminID WHERE a.Email = @p0", email));
            // mail.log holds the outgoing mail, which Site.Mail reads whole.
            Assert.Contains("To: " + email, Site.Mail);
            var site = Site.SignedIn(email, "secret1");
            Assert.Contains("New Admin", site.Get("/CP/Admin/Index"));
        }

        [Fact]
        public void AdminAddRefusesAShortPasswordAndALongMobile()
        {
            var admin = Site.SignedIn();
            var page = admin.Post("/CP/Admin/Add", "/CP/Admin/Add", "Name", "Short", "Email", Site.Unique("s") + "@cp.example", "Mobile", "1", "Address", "a", "Password", "12345", "linkId", "1");
            Assert.Contains("e: Passwords must be at least 6 characters.", Site.Msg(page));
            page = admin.Post("/CP/Admin/Add", "/CP/Admin/Add", "Name", "Long", "Email", Site.Unique("l") + "@cp.example", "Mobile", "123456789012345", "Address", "a", "Password", "secret1");
            Assert.Equal("e: Mobile Must has at most 14 digit", Site.Msg(page));
        }
    }
}
