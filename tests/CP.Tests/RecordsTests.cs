/*
 * Tests the invoice history, the admin activity log and the cron log pages. Each test seeds rows
 * straight into the database, then checks which rows the filtered pages list and that deletes sent
 * by POST hide or clear them.
 */
using Xunit;

namespace CP.Tests
{
    public class RecordsTests
    {
        [Fact]
        public void InvoicesAreFilteredAndSoftDeleted()
        {
            var author = Site.Author("Invoiced Author", Site.Unique("97811"));
            var file = Site.Unique("inv") + ".pdf";
            // The invoice is dated 2025-11-01 and covers May to October, so the first date range
            // includes it and the 2024 range does not.
            var id = Site.Sql("INSERT INTO Invoices (description, period, date, is_delete, auther_id, file_name, date_from, date_to) VALUES ('Statement', 2, '2025-11-01 00:00:00', 0, @p0, @p1, '2025-05-01 00:00:00', '2025-10-31 00:00:00'); SELECT last_insert_rowid();", author, file);
            var site = Site.SignedIn();
            Assert.Contains(file, site.Get("/CP/History/Invoices?auther_id=" + author + "&date1=2025-04-01&date2=2025-11-30"));
            Assert.DoesNotContain(file, site.Get("/CP/History/Invoices?auther_id=" + author + "&date1=2024-01-01&date2=2024-12-31"));
            Assert.Equal("s: Deleted Successfully", Site.Msg(site.Post("/CP/History/Invoices", "/CP/History/DeleteInvoice/" + id)));
            Assert.DoesNotContain(file, site.Get("/CP/History/Invoices?auther_id=" + author));
            Assert.Equal("e: Error in Link", Site.Msg(site.Post("/CP/History/Invoices", "/CP/History/DeleteInvoice")));
        }

        [Fact]
        public void TheActivityLogIsSearchedAndCleared()
        {
            var site = Site.SignedIn();
            var table = Site.Unique("Table");
            Site.Sql("INSERT INTO Logs (AdminID, TableName, Action, TransitionAt, IP) VALUES (2, @p0, 'Edit', '2025-01-01 00:00:00', '127.0.0.1')", table);
            // A GET of deleteAll must not clear the log, since the seeded row is still found on
            // the next line.
            site.Get("/CP/Logs/deleteAll");
            Assert.Contains(table, site.Get("/CP/Logs/Index?q=" + table));
            Assert.Equal("s: Deleted Successfully", Site.Msg(site.Post("/CP/Logs/Index", "/CP/Logs/deleteAll")));
            // After the POST only one log row remains: the Delete All entry itself.
            Assert.Equal("Delete All", Site.Sql("SELECT group_concat(Action) FROM Logs"));
        }

        [Fact]
        public void CronLogShowsTheRowsInTheRange()
        {
            var inside = Site.Unique("cron-in");
            var outside = Site.Unique("cron-out");
            Site.Sql("INSERT INTO cronLog (error, date, cron) VALUES ('none', '2025-03-10 08:00:00', @p0), ('none', '2024-03-10 08:00:00', @p1)", inside, outside);
            var site = Site.SignedIn();
            // date1 and date3 bound the range; len=1000 keeps both seeded rows on one page when no
            // range is given.
            var page = site.Get("/CP/CronJob/Index?date1=2025-03-01&date3=2025-03-31&len=1000");
            Assert.Contains(inside, page);
            Assert.DoesNotContain(outside, page);
            Assert.Contains(outside, site.Get("/CP/CronJob/Index?len=1000"));
        }
    }
}
