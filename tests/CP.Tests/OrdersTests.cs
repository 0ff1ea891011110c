/*
 * End-to-end tests of the order pages, driven through Site: orders are added by form, deleted,
 * imported from a generated Excel workbook and looked up. Each test then checks the database, the
 * period totals, the notifications and the push log. Every test seeds its own book under a Unique
 * ISBN, so rows from earlier runs do not disturb its counts. AddOrder and Total are the shared
 * steps: the first posts one order, and the second reads back one book's earning total for one
 * period as a single line of text.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ClosedXML.Excel;
using Xunit;

namespace CP.Tests
{
    public class OrdersTests
    {
        /// <summary>
        /// Posts one order from the Index page to Add and returns the response page. The customer
        /// type and title are fixed and quantity is always 1; the caller picks the book, date,
        /// amount and order number.
        /// </summary>
        static string AddOrder(Site site, string isbn, string date, string amount, string number)
        {
            return site.Post("/CP/Orders/Index", "/CP/Orders/Add", "tit", "A title", "auth_sc", "Direct to Consumer", "date", date, "sku", isbn, "ordnum", number, "qty", "1", "amount", amount);
        }

        /// <summary>
        /// Reads one row of BookTotalForPeriod as 'from to total', e.g. '2025-05-01 2025-10-31
        /// 5.0'. The result is null when the book has no total for that period.
        /// </summary>
        static object Total(string isbn, int period)
        {
            return Site.Sql("SELECT date(from_date) || ' ' || date(to_date) || ' ' || total_earnings FROM BookTotalForPeriod WHERE sku = @p0 AND period_id = @p1", isbn, period);
        }

        [Fact]
        public void AddedOrdersEarnIntoTheirPeriodAndPushToTheAuthor()
        {
            var isbn = Site.Unique("97801");
            var author = Site.Author("Earning Author", isbn);
            // Earnings row tied to this ISBN; the totals expected below are one tenth of the order
            // amounts, so an amount of 50 gives 5.0.
            Site.Sql("INSERT INTO Earnings (id_scheme_1, id_scheme_2, value, sku) VALUES (1, 4, 10, @p0)", isbn);
            var site = Site.SignedIn();
            Assert.Equal("s: Order Added Successfully", Site.Msg(AddOrder(site, isbn, "2025-07-15", "50", "N-1")));
            // A July order lands in period 2, which runs from May to October.
            Assert.Equal("2025-05-01 2025-10-31 5.0", Total(isbn, 2));
            AddOrder(site, isbn, "2025-12-10", "20", "N-2");
            AddOrder(site, isbn, "2025-12-20", "30", "N-3");
            // Both December orders fall in period 1, November to April, and are summed: 20 plus 30
            // is 50, giving 5.0.
            Assert.Equal("2025-11-01 2026-04-30 5.0", Total(isbn, 1));
            // One notification per added order for this author, three in all.
            Assert.Equal(3, Site.Count("SELECT count(*) FROM Notifications WHERE auther_id = @p0 AND action = 'order' AND sku = @p1", author, isbn));
            // Site.Author stored 'token-' plus the ISBN as the author's push token, so this finds
            // a push sent for these orders.
            Assert.Contains("\"to\": \"token-" + isbn + "\"", Site.Pushes);
            Assert.Equal("e: Book Not Exists", Site.Msg(AddOrder(site, "no-such-isbn", "2025-07-15", "1", "N-4")));
            var orphan = Site.Unique("97814");
            // A book whose author id matches no inserted author; the order must still be added and
            // must still earn.
            Site.Sql("INSERT INTO book (title, isbn13, earnings_scheme, is_delete, auther_id) VALUES ('Orphan', @p0, 'Classic', 0, 999999)", orphan);
            Site.Sql("INSERT INTO Earnings (id_scheme_1, id_scheme_2, value, sku) VALUES (1, 4, 10, @p0)", orphan);
            Assert.Equal("s: Order Added Successfully", Site.Msg(AddOrder(site, orphan, "2025-07-15", "30", "N-5")));
            Assert.Equal("2025-05-01 2025-10-31 3.0", Total(orphan, 2));
        }

        [Fact]
        public void DeletingAnOrderTakesItsEarningBack()
        {
            var isbn = Site.Unique("97802");
            Site.Author("Deleting Author", isbn);
            Site.Sql("INSERT INTO Earnings (id_scheme_1, id_scheme_2, value, sku) VALUES (1, 4, 10, @p0)", isbn);
            var site = Site.SignedIn();
            AddOrder(site, isbn, "2025-06-01", "40", "D-1");
            AddOrder(site, isbn, "2025-06-02", "60", "D-2");
            var id = Site.Sql("SELECT id FROM Orders WHERE sku = @p0 AND order_number = 'D-1'", isbn);
            // A plain GET of the delete link must leave the order in place; only the POST below
            // deletes it.
            site.Get("/CP/Orders/Delete/" + id);
            Assert.Equal(false, Site.Sql("SELECT is_delete FROM Orders WHERE id = @p0", id));
            Assert.Equal("s: Order Deleted Successfully", Site.Msg(site.Post("/CP/Orders/Index", "/CP/Orders/Delete/" + id)));
            Assert.Equal(true, Site.Sql("SELECT is_delete FROM Orders WHERE id = @p0", id));
            // Only D-2's amount of 60 is left in the period, so the total drops to 6.0.
            Assert.Equal("2025-05-01 2025-10-31 6.0", Total(isbn, 2));
            // Without an id the delete action reports an error, and the expected message keeps its
            // trailing space.
            Assert.Equal("e: Error Link ", Site.Msg(site.Post("/CP/Orders/Index", "/CP/Orders/Delete")));
        }

        [Fact]
        public void ImportAddsMatchedRowsToOrdersAndTheRestToTempOrders()
        {
            var isbn = Site.Unique("97803");
            var isbn2 = Site.Unique("97813");
            var unknown = Site.Unique("00000");
            var author = Site.Author("Import Author", isbn, "Other");
            Site.Sql("INSERT INTO book (title, isbn13, earnings_scheme, is_delete, auther_id) VALUES ('Second', @p0, 'Other', 0, @p1)", isbn2, author);
            // A row for isbn with value 20 and a row with no sku with value 10; isbn2 has no row
            // of its own.
            Site.Sql("INSERT INTO Earnings (id_scheme_1, id_scheme_2, value, sku) VALUES (1, 5, 20, @p0), (1, 5, 10, NULL)", isbn);
            byte[] data;
            using (var book = new XLWorkbook())
            using (var stream = new MemoryStream())
            {
                var sheet = book.Worksheets.Add("Orders");
                // A header row and four data rows in the column order the import reads, with ISBN
                // in column 4. The row with the unknown ISBN is placed last.
                sheet.Cell(1, 1).InsertData(new[]
                {
                    new object[] { "Sale Type", "Invoice", "Date", "ISBN", "Title", "Qty", "Amt", "Customer" },
                    new object[] { "Direct to Consumer", "X-1", "2025-08-01", isbn, "Known", 2, 50, "Shop" },
                    new object[] { "Direct to Consumer", "X-3", "2025-08-03", isbn, "Known", 1, 20, "Shop" },
                    new object[] { "Direct to Consumer", "X-4", "2025-08-04", isbn2, "Second", 1, 40, "Shop" },
                    new object[] { "Direct to Consumer", "X-2", "2025-08-02", unknown, "Unknown", 1, 15, "Shop" }
                });
                book.SaveAs(stream);
                data = stream.ToArray();
            }
            var site = Site.SignedIn();
            var page = site.Upload("/CP/Orders/Index", "/CP/Orders/Index2", "FileUpload", "orders.xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", data);
            // Three rows match books and the fourth does not.
            Assert.Contains("Added 3 records from 4 records", page);
            // Quantity 2 with amount 50 stores total_price 50, so the amount is taken as the row
            // total.
            Assert.Equal(1, Site.Count("SELECT count(*) FROM Orders WHERE sku = @p0 AND order_number = 'X-1' AND total_price = 50", isbn));
            // isbn earns 20 percent of 50 plus 20, giving 14.0, while isbn2 earns 10 percent of
            // 40, giving 4.0, in line with the two Earnings rows seeded above.
            Assert.Equal("2025-05-01 2025-10-31 14.0", Total(isbn, 2));
            Assert.Equal("2025-05-01 2025-10-31 4.0", Total(isbn2, 2));
            // The import leaves the seeded Earnings value unchanged.
            Assert.Equal(20.0, Site.Sql("SELECT value FROM Earnings WHERE sku = @p0", isbn));
            // Both books belong to the same author, so the three matched rows give three
            // notifications.
            Assert.Equal(3, Site.Count("SELECT count(*) FROM Notifications WHERE auther_id = @p0 AND action = 'order'", author));
            Assert.Equal(0, Site.Count("SELECT count(*) FROM Temp_Orders WHERE sku IN (@p0, @p1)", isbn, isbn2));
            // The unmatched row is kept in Temp_Orders under its own ISBN and invoice number.
            Assert.Equal(1, Site.Count("SELECT count(*) FROM Temp_Orders WHERE sku = @p0 AND order_number = 'X-2'", unknown));
            Assert.Contains("Only Excel file format is allowed", site.Upload("/CP/Orders/Index", "/CP/Orders/Index2", "FileUpload", "a.txt", "text/plain", new byte[] { 65 }));
        }

        [Fact]
        public void UnmatchedImportsAreListedAndExported()
        {
            var sku = Site.Unique("11111");
            // Seeds an unmatched row straight into Temp_Orders, in the form an import would leave
            // it.
            Site.Sql("INSERT INTO Temp_Orders (order_number, sku, product, Name, quantity_ordered, total_price, order_date, is_delete) VALUES ('T-1', @p0, 'Lost', 'Shop', 1, 9, '2025-01-02 00:00:00', 0)", sku);
            var site = Site.SignedIn();
            var page = site.Get("/CP/Orders/show2");
            Assert.Contains(sku, page);
            // Follows the export link found in the page and opens the downloaded bytes as a
            // workbook.
            using (var book = new XLWorkbook(new MemoryStream(site.Bytes(Regex.Match(page, "href=\"(/CP/Orders/generate2[^\"]*)\"").Groups[1].Value))))
            {
                Assert.Equal("Sale Type", book.Worksheet(1).Cell(1, 1).GetString());
                // Column 4 is the ISBN column, as in the import layout.
                Assert.Contains(sku, book.Worksheet(1).Column(4).CellsUsed().Select(c => c.GetString()));
            }
        }

        [Fact]
        public void OrdersAreFoundByFiltersAndLookups()
        {
            var isbn = Site.Unique("97804");
            var author = Site.Author("Lookup Author", isbn);
            // 21 orders with the same title and dates from 2025-03-01 to 2025-03-21, enough to
            // need a second page.
            for (int i = 0; i < 21; i++)
                Site.Sql("INSERT INTO Orders (order_number, sku, product, total_price, order_date, date, is_delete, auther_id) VALUES (@p0, @p1, 'Paging Title', 5, '2025-03-03 00:00:00', @p3, 0, @p2)", "P-" + i, isbn, author, string.Format("2025-03-{0:00} 00:00:00", i + 1));
            var order = Site.Sql("SELECT id FROM Orders WHERE order_number = 'P-0' AND sku = @p0", isbn);
            Site.Sql("INSERT INTO country (id, country_en_name) VALUES (@p0, 'Testland')", author + 1000);
            // The billing and shipping addresses both point at the new country, so Details must
            // show both cities and the country name.
            Site.Sql("INSERT INTO BillingAddress (auther_id, BillingCity, BillingCountry) VALUES (@p0, 'Billtown', @p1)", author, author + 1000);
            Site.Sql("INSERT INTO ShippingAddress (auther_id, ShippingCity, ShippingCountry) VALUES (@p0, 'Shiptown', @p1)", author, author + 1000);
            var site = Site.SignedIn();
            var page = site.Get("/CP/Orders/Index?tit=paging+title&auther_id=" + author);
            Assert.Contains("Lookup Author", page);
            // The link to page 2 must keep the title filter. Its ampersand is HTML-encoded, hence
            // the decode before the link is followed.
            var next = System.Text.RegularExpressions.Regex.Match(page, "href=\"([^\"]*PageId=2)\"").Groups[1].Value;
            Assert.Contains("&amp;tit=paging title", next);
            // P-0 has the earliest date and is expected on the second page.
            Assert.Contains("P-0", site.Get(System.Net.WebUtility.HtmlDecode(next)));
            Assert.Contains("P-20", site.Get("/CP/Orders/Show/" + author));
            Assert.Contains("P-20", site.Get("/CP/Orders/OrdBooks?sku=" + isbn));
            var gone = Site.Unique("Gone-");
            // A deleted order with a far later date; even with an empty sku filter, OrdBooks must
            // leave it out.
            Site.Sql("INSERT INTO Orders (order_number, sku, date, is_delete) VALUES (@p0, @p1, '2099-01-01 00:00:00', 1)", gone, isbn);
            Assert.DoesNotContain(gone, site.Get("/CP/Orders/OrdBooks?sku="));
            page = site.Get("/CP/Orders/Details/" + order);
            Assert.Contains("Billtown", page);
            Assert.Contains("Shiptown", page);
            Assert.Contains("Testland", page);
            // The apostrophe in the book title comes back HTML-encoded in the list.
            Assert.Contains("Lookup Author&#39;s book", site.Get("/CP/Orders/getBooksList"));
            Assert.Contains("<select id=\"sku\" name=\"sku\">", site.Get("/CP/Orders/getBooksSKUPartial"));
            // getAuthor answers with plain text: the author's name and the book title joined by
            // '='.
            Assert.Equal("Lookup Author=Lookup Author's book", site.Get("/CP/Orders/getAuthor/" + isbn));
            Assert.Equal("e: Error Link", Site.Msg(site.Get("/CP/Orders/Details/999999")));
        }
    }
}
