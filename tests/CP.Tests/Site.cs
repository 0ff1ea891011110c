/*
 * Gives the tests a cookie-keeping HTTP client that signs in, fetches pages and posts forms the
 * way a browser does. Static helpers run parameterized SQL on the site's SQLite database and read
 * the push and mail logs. Post and Upload first GET the form page and copy its anti-forgery token
 * into the fields, then send to the action with that page as Referer. Each Send records the final
 * path in Location and the status in Status, so tests can see where redirects ended.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CP.Tests
{
    /// <summary>
    /// The one helper: a browser with its own cookies (sign-in, anti-forgery tokens, Referer), and parameterized
    /// SQL on the site's database. run.sh test passes the site's address, database and stand-ins' folder.
    /// </summary>
    public class Site
    {
        public static readonly string Url = Environment.GetEnvironmentVariable("CP_URL") ?? "http://127.0.0.1:8080";
        public static readonly string RunDir = Environment.GetEnvironmentVariable("CP_RUN") ?? "../../../../../.run";
        /// <summary>
        /// The site's source folder, next to the run folder; the slider tests look for resized
        /// images under it.
        /// </summary>
        public static readonly string SiteDir = Path.GetFullPath(Path.Combine(RunDir, "../src"));
        public const string AdminEmail = "admin@cp.example", AdminPassword = "Admin#2026";
        /// <summary>
        /// Defaults to the database in the site's App_Data folder.
        /// </summary>
        static readonly string Db = Environment.GetEnvironmentVariable("CP_DB") ?? Path.Combine(SiteDir, "App_Data/cp.db");

        readonly HttpClient http;
        public string Location;

        public Site()
        {
            // Each Site is a separate browser: its own cookie container carries the sign-in and
            // anti-forgery cookies from call to call.
            http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
        }

        public static Site SignedIn(string email = AdminEmail, string password = AdminPassword)
        {
            var site = new Site();
            site.SignIn(email, password);
            // Fails the test at once unless sign-in ended on a page under /CP.
            Assert.StartsWith("/CP", site.Location);
            return site;
        }

        public string SignIn(string email, string password)
        {
            return Post("/Account/Login", "/Account/Login", "Email", email, "Password", password);
        }

        public string Get(string path, string referer = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, Url + path);
            if (referer != null) request.Headers.Referrer = new Uri(Url + referer);
            return Send(request);
        }

        public byte[] Bytes(string path)
        {
            // Uses the same cookies but does not update Location or Status, and a non-success
            // status throws.
            return http.GetByteArrayAsync(Url + path).GetAwaiter().GetResult();
        }

        /// <summary>Opens the page, then posts the fields (with the page's token, if it has one) to action.</summary>
        public string Post(string page, string action, params string[] fields)
        {
            return Send(page, action, new FormUrlEncodedContent(Fields(page, fields)));
        }

        /// <summary>The same as a multipart form with one file.</summary>
        public string Upload(string page, string action, string name, string fileName, string type, byte[] data, params string[] fields)
        {
            var content = new MultipartFormDataContent();
            foreach (var pair in Fields(page, fields)) content.Add(new StringContent(pair.Value), pair.Key);
            var file = new ByteArrayContent(data);
            file.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(type);
            content.Add(file, name, fileName);
            return Send(page, action, content);
        }

        List<KeyValuePair<string, string>> Fields(string page, string[] fields)
        {
            // The pattern needs name, type and value in that order; if it does not match, no token
            // is sent. This GET also sets Location, which the following Send overwrites.
            var token = Regex.Match(Get(page), "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]*)\"");
            var pairs = new List<KeyValuePair<string, string>>();
            if (token.Success) pairs.Add(new KeyValuePair<string, string>("__RequestVerificationToken", token.Groups[1].Value));
            // fields alternates names and values, and a name may repeat, as with two linkId
            // values.
            for (int i = 0; i < fields.Length; i += 2) pairs.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
            return pairs;
        }

        string Send(string page, string action, HttpContent content)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, Url + action) { Content = content };
            request.Headers.Referrer = new Uri(Url + page);
            return Send(request);
        }

        string Send(HttpRequestMessage request)
        {
            var response = http.SendAsync(request).GetAwaiter().GetResult();
            // HttpClient follows redirects, and the response's request is the last one sent. This
            // is therefore the path where the chain ended, e.g. /Account/Login?ReturnUrl=... for
            // an anonymous request.
            Location = response.RequestMessage.RequestUri.PathAndQuery;
            Status = (int)response.StatusCode;
            return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
        }

        public int Status;

        /// <summary>The TempData message the layout shows.</summary>
        public static string Msg(string html)
        {
            // Returns an empty string when the page has no message paragraph.
            return WebUtility.HtmlDecode(Regex.Match(html, "<p class=\"msg\">([^<]*)</p>").Groups[1].Value);
        }

        public static object Sql(string sql, params object[] args)
        {
            // Each call opens its own connection, so an INSERT whose id is read with
            // last_insert_rowid must carry that SELECT in the same sql string.
            using (var connection = new SQLiteConnection("Data Source=" + Db + ";Journal Mode=Wal;BinaryGUID=False"))
            using (var command = new SQLiteCommand(sql, connection))
            {
                connection.Open();
                // Arguments bind by position to @p0, @p1 and so on.
                for (int i = 0; i < args.Length; i++) command.Parameters.AddWithValue("@p" + i, args[i]);
                // Returns the first column of the first row, or null when there is none.
                return command.ExecuteScalar();
            }
        }

        public static long Count(string sql, params object[] args)
        {
            // Convert.ToInt64 also turns a null result into 0.
            return Convert.ToInt64(Sql(sql, args));
        }

        /// <summary>A new author with one live book; returns the author's id.</summary>
        public static long Author(string name, string isbn, string scheme = "Classic")
        {
            // The push token is 'token-' plus the ISBN, which the order tests look for in the push
            // log. The email replaces spaces in the name with dots.
            var id = Convert.ToInt64(Sql("INSERT INTO authers (name, email, is_delete, fcm_token, device_type, date) VALUES (@p0, @p1, 0, @p2, 'android', '2026-01-01 00:00:00'); SELECT last_insert_rowid();", name, name.Replace(" ", ".") + "@author.example", "token-" + isbn));
            Sql("INSERT INTO book (title, isbn13, eisbn, earnings_scheme, is_delete, auther_id) VALUES (@p0, @p1, @p2, @p3, 0, @p4)", name + "'s book", isbn, "e" + isbn, scheme, id);
            return id;
        }

        /// <summary>
        /// The whole file is read each time, so earlier entries are included too; the tests only
        /// check that the text is contained.
        /// </summary>
        public static string Pushes { get { return File.ReadAllText(Path.Combine(RunDir, "push.log")); } }

        public static string Mail { get { return File.ReadAllText(Path.Combine(RunDir, "mail.log")); } }

        public static string Unique(string prefix)
        {
            // Appends the first eight hex digits of a new GUID, so '97801' becomes '97801'
            // followed by eight more characters.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }
    }
}
