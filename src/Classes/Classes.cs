/*
 * Plain data shapes with public get/set members and no logic beyond one constructor. TObject and
 * TObject2 wrap an untyped items payload with a Statusget result and a pagination block. The
 * order, book, author, notification and earning shapes carry flat records, and Order_Custom nests
 * lists of earn. JsonClass is the only type that sets its own values, copying its four constructor
 * arguments into public fields.
 */
using tormeRia.Models;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace tormeRia.Classes
{
    public class TObject
    {
        /// <summary>
        /// Typed as object, so any value or null fits; readers must know the real type to read it
        /// back.
        /// </summary>
        public object items { get; set; }

        public Statusget status { get; set; }

        public pagination pagination { get; set; }

    }

    public class TObject2
    {
        /// <summary>
        /// Same shape as TObject: the payload is untyped and nothing here checks it against status
        /// or pagination.
        /// </summary>
        public object items { get; set; }

        public Statusget status { get; set; }

        public pagination pagination { get; set; }

    }

    public class Statics
    {
        public string sku { get; set; }

        public string from { get; set; }
        public string to { get; set; }

    }


    /// <summary>
    /// Each member is object, so the type, state, list, interface and contact parts can hold any
    /// shape, including null.
    /// </summary>
    public class items
    {
        public object type { get; set; }
        public object state { get; set; }
        public object list { get; set; }
        public object Interfaces { get; set; }
        public object contacts { get; set; }
    }


    public class Order_Custom
    {
        public int id { get; set; }
        public string sku { get; set; }
        public string product { get; set; }
        public double price { get; set; }
        /// <summary>
        /// Two lists of earn rows; both default to null rather than empty, so readers must check
        /// before enumerating.
        /// </summary>
        public List<earn> profits { get; set; }
        public List<earn> last { get; set; }
        public double current_period_price { get; set; }
        public double last_period_price { get; set; }
        public string current_period_from { get; set; }
        public string current_period_to { get; set; }
        public string last_period_from { get; set; }
        public string last_period_to { get; set; }
        public int? auther_id { get; set; }

        public string image { get; set; }

    }


    public class Order_Static
    {
        public int id { get; set; }
        public string sku { get; set; }
        public string product { get; set; }
        public double profit { get; set; }
        public double qty { get; set; }
        public string date_from { get; set; }
        public string date_to { get; set; }
        public int? auther_id { get; set; }
        public string earning { get; set; }
    }

    public class Statusget
    {
        public bool success { get; set; }
        public string message { get; set; }
        /// <summary>
        /// Unlike success and message this is a public field, not a property, so code that reflects
        /// over properties alone will not see it; it defaults to 0.
        /// </summary>
        public int status_code;
    }

    public class Login
    {
        public string email { get; set; }
        public string password { get; set; }
        public string fcm_token { get; set; }
        public string device_type { get; set; }

    }

    public class faq
    {
        public string question { get; set; }
    }

    public class authers_custom
    {
        public int id { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string phone { get; set; }
        public string address { get; set; }
        public string fcm { get; set; }
        public int? change_password { get; set; }
        public int? country_id { get; set; }

        public int? num_books { get; set; }

        public string image { get; set; }
        /// <summary>
        /// Non-nullable double that reads as 0 when never assigned.
        /// </summary>
        public double date { get; set; }
        public string device_token { get; set; }
        public string country { get; set; }
    }

    public class earn
    {
        public int id { get; set; }
        public string text { get; set; }
        public string sku { get; set; }
        public double value { get; set; }
    }


    public class pagination
    {
        public int total_records { get; set; }
        /// <summary>
        /// These counts are stored exactly as assigned; nothing here computes total_pages from
        /// total_records and page_size or checks that current_page lies within range.
        /// </summary>
        public int total_pages { get; set; }
        public int current_page { get; set; }
        public int page_size { get; set; }
    }


    public class book_Custom
    {
        public int id { get; set; }
        public string imprint { get; set; }
        public string title { get; set; }
        public string sub_title { get; set; }
        public string bindings_due { get; set; }
        public string binding { get; set; }
        public double? retail_price { get; set; }
        public string isbn13 { get; set; }
        public string additional_binding { get; set; }
        public string isbn13_for_additional_binding { get; set; }
        public string retail_price_usd_for_additonal_binding { get; set; }
        public string eisbn { get; set; }
        public string auther_name { get; set; }
        public string auther_image { get; set; }
        public double? ebook_retail_price { get; set; }
        public string earnings_scheme { get; set; }
        public double? unpaid_earnings_amount { get; set; }
        public bool? is_delete { get; set; }
        public int? inserted_user { get; set; }
        public double date { get; set; }
        public int? auther_id { get; set; }

        public string image { get; set; }

        /// <summary>
        /// Virtual references to the admin and authers types from tormeRia.Models; they stay null
        /// until something assigns them.
        /// </summary>
        public virtual admin admin { get; set; }

        public virtual authers authers { get; set; }

    }

    public class Notifications_Custom
    {
        public long id { get; set; }
        public string title { get; set; }
        public double? price { get; set; }
        public string order_number { get; set; }
        public string sku { get; set; }
        public string earning { get; set; }
        public string date { get; set; }
        public string action { get; set; }
        public int action_id { get; set; }
        public int? auther_id { get; set; }
        public bool? is_read { get; set; }
    }

    public class fcmtk
    {
        public string fcm_token { get; set; }
    }


    public class JsonClass
    {
        /// <summary>
        /// status_code is a string here, whereas Statusget keeps it as an int.
        /// </summary>
        public string status_code;
        public string status_result_text;
        public object data;
        public bool status;

        /// <summary>
        /// Parameter order differs from field order: data comes second and the text third, so
        /// positional callers must pass (code, data, text, status); each argument is copied to its
        /// field without checks.
        /// </summary>
        public JsonClass(string status_code, object data, string status_result_text, bool status)
        {
            this.status_code = status_code;
            this.data = data;
            this.status_result_text = status_result_text;
            this.status = status;
        }
    }
}
