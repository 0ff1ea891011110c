/*
 * Checks the control panel home pages: dashboard counters against the database, messages sent to
 * one author or to all of them, the badge call marking FAQs read, and the not-found page.
 * Dashboard reads a counter by its element id from the dashboard HTML, so the counter test
 * compares values before and after inserting rows.
 */
using Xunit;

namespace CP.Tests
{
    public class HomeTests
    {
        static long Dashboard(Site site, string id)
        {
            // The regex takes the digits right after id="users"> and the like; with no match
            // Groups[1].Value is empty and long.Parse throws FormatException.
            return long.Parse(System.Text.RegularExpressions.Regex.Match(site.Get("/CP/Home/dashboard"), "id=\"" + id + "\">(\\d+)<").Groups[1].Value);
        }

        [Fact]
        public void DashboardCountsWhatTheDatabaseHolds()
        {
            var site = Site.SignedIn();
            long users = Dashboard(site, "users"), books = Dashboard(site, "books"), orders = Dashboard(site, "orders"), faqs = Dashboard(site, "faqs");
            var author = Site.Author("Counted Author", Site.Unique("97808"));
            Site.Sql("INSERT INTO authers (name, is_delete) VALUES ('Gone Author', 1)");
            Site.Sql("INSERT INTO book (title, is_delete) VALUES ('Gone Book', 1)");
            Site.Sql("INSERT INTO Orders (order_number, is_delete) VALUES ('Live Order', 0), ('Gone Order', 1)");
            Site.Sql("INSERT INTO FAQs (question, auther_id) VALUES ('Asked by an author?', @p0), ('Asked by nobody?', NULL)", author);
            // Only live rows count: the deleted author, book and order and the FAQ with no author
            // leave the counters alone, so each counter rises by exactly one.
            Assert.Equal(users + 1, Dashboard(site, "users"));
            Assert.Equal(books + 1, Dashboard(site, "books"));
            Assert.Equal(orders + 1, Dashboard(site, "orders"));
            Assert.Equal(faqs + 1, Dashboard(site, "faqs"));
            var page = site.Get("/CP/Home/dashboard");
            Assert.Contains("Counted Author", page);
            Assert.Contains("Live Order", page);
            Assert.Contains("Asked by an author?", page);
            Assert.DoesNotContain("Gone", page);
        }

        [Fact]
        public void SendMessagesOneAuthorOrAll()
        {
            var one = Site.Author("Messaged Author", Site.Unique("97809"));
            // With no device_type set, the author must still get a message, a notification and a
            // push entry.
            Site.Sql("UPDATE authers SET device_type = NULL WHERE id = @p0", one);
            var site = Site.SignedIn();
            Assert.Contains("Messaged Author", site.Get("/CP/Home/Index"));
            var title = Site.Unique("Hello ");
            Assert.Equal("s: Send Successfully", Site.Msg(site.Post("/CP/Home/Index", "/CP/Home/send", "auth", one.ToString(), "title", title, "message", "Body")));
            Assert.Equal(1, Site.Count("SELECT count(*) FROM Messages WHERE auther_id = @p0 AND title = @p1", one, title));
            Assert.Equal(1, Site.Count("SELECT count(*) FROM Notifications WHERE auther_id = @p0 AND title = @p1 AND action = 'general'", one, title));
            Assert.Contains("\"badge\": 1, \"action\": \"general\", \"actionid\": \"" + one + "\"", Site.Pushes);
            var all = Site.Unique("All ");
            site.Post("/CP/Home/Index", "/CP/Home/send", "auth", "0", "title", all, "message", "Body");
            // auth=0 sends to every author not deleted, one Messages row each, so both counts must
            // match.
            Assert.Equal(Site.Count("SELECT count(*) FROM authers WHERE is_delete = 0"), Site.Count("SELECT count(*) FROM Messages WHERE title = @p0", all));
            // Leaving out auth gives the missing-fields error.
            Assert.Equal("e: Please Enter All Fields", Site.Msg(site.Post("/CP/Home/Index", "/CP/Home/send", "title", "t", "message", "m")));
        }

        [Fact]
        public void BadgeMarksFaqsRead()
        {
            Site.Sql("INSERT INTO FAQs (question, is_read) VALUES ('Unread?', 0)");
            Site.SignedIn().Get("/CP/Home/badge");
            // Every FAQ must be read afterwards, not only the one inserted, so this counts all
            // rows with is_read = 0.
            Assert.Equal(0, Site.Count("SELECT count(*) FROM FAQs WHERE is_read = 0"));
        }

        [Fact]
        public void NotFoundAndMessagesPages()
        {
            var site = Site.SignedIn();
            Assert.Contains("Page not found", site.Get("/CP/Home/NotFound"));
            // The not-found page is served with status 404.
            Assert.Equal(404, site.Status);
            Assert.Contains("<h2>Messages</h2>", site.Get("/CP/Messages/Index"));
        }
    }
}
