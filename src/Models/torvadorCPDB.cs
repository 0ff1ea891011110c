/*
 * Plain data classes for the CP tables: admins, authors, books, orders, sales totals per period,
 * addresses, countries, notifications and small lookup and log tables. Rows mostly refer to each
 * other by nullable integer ids such as auther_id or period_id, and some classes also carry
 * virtual navigation properties to the related object or collection. The constructors here only
 * fill the collection properties with empty HashSets, so a new object can take related items at
 * once, while single-object navigations start out null. Many flags are nullable bools and several
 * dates and amounts are kept as text, so readers must handle null and parse where needed.
 */
namespace tormeRia.Models
{
    using System;
    using System.Collections.Generic;
    
/// <summary>
/// A CP user. Its collections point to bookOld, Links and authers rows, and Links also holds a
/// collection of admin, so each side of that pair lists the other.
/// </summary>
public class admin
{

    /// <summary>
    /// Starts all three collections empty rather than null, so code can call Add on a fresh admin
    /// without a null check.
    /// </summary>
    public admin()
    {

        this.bookOld = new HashSet<bookOld>();

        this.Links = new HashSet<Links>();

        this.authers = new HashSet<authers>();

    }


    public int ID { get; set; }

    public string Name { get; set; }

    public string Email { get; set; }

    public string Mobile { get; set; }

    public string Address { get; set; }

    public string Username { get; set; }

    public string Password { get; set; }

    /// <summary>
    /// Nullable, so an admin row can exist without a type, and code reading it must decide what
    /// null means.
    /// </summary>
    public Nullable<int> UserType { get; set; }

    public Nullable<System.DateTime> Date { get; set; }

    /// <summary>
    /// Unlike IsDelete, Active is a plain bool and is never null; a new admin starts as false until
    /// it is set.
    /// </summary>
    public bool Active { get; set; }

    public Nullable<int> UserIdAdd { get; set; }

    public Nullable<int> UserIdUpdate { get; set; }

    public Nullable<int> UserIdDelete { get; set; }

    /// <summary>
    /// Three-valued: a test such as IsDelete == true treats null as not deleted, while
    /// IsDelete.Value throws on null.
    /// </summary>
    public Nullable<bool> IsDelete { get; set; }

    /// <summary>
    /// Text, matching the string Id of AspNetUsers rather than the int ID used by this class.
    /// </summary>
    public string AspNetUserId { get; set; }



    public virtual ICollection<bookOld> bookOld { get; set; }

    public virtual ICollection<Links> Links { get; set; }

    public virtual ICollection<authers> authers { get; set; }

}

/// <summary>
/// Has the same scalar fields as BookTotalForPeriod but no Periods navigation, so period_id is only
/// a number here.
/// </summary>
public class alltots
{

    public int id { get; set; }

    public Nullable<int> period_id { get; set; }

    public Nullable<System.DateTime> from_date { get; set; }

    public Nullable<System.DateTime> to_date { get; set; }

    public string sku { get; set; }

    /// <summary>
    /// Nullable, so a sum over these rows must skip nulls or count them as zero.
    /// </summary>
    public Nullable<double> total_earnings { get; set; }

    public Nullable<bool> is_reset { get; set; }

}

/// <summary>
/// An author account that points outward to its admin, its sign-in user and its country, and holds
/// the author's messages, orders, billing and shipping addresses and invoices.
/// </summary>
public class authers
{

    /// <summary>
    /// Fills the five collections with empty sets; admin, AspNetUsers and country stay null until
    /// they are assigned.
    /// </summary>
    public authers()
    {

        this.Messages = new HashSet<Messages>();

        this.Orders = new HashSet<Orders>();

        this.BillingAddress = new HashSet<BillingAddress>();

        this.Invoices = new HashSet<Invoices>();

        this.ShippingAddress = new HashSet<ShippingAddress>();

    }


    public int id { get; set; }

    public string name { get; set; }

    public string email { get; set; }

    public string password { get; set; }

    public string phone { get; set; }

    public string address { get; set; }

    /// <summary>
    /// Nullable int that matches country.id; the country navigation property is the object side of
    /// the same link.
    /// </summary>
    public Nullable<int> country_id { get; set; }

    public Nullable<int> num_books { get; set; }

    public string image { get; set; }

    public Nullable<bool> is_delete { get; set; }

    public Nullable<System.DateTime> date { get; set; }

    public string fcm_token { get; set; }

    public string device_token { get; set; }

    public string AspNetUserId { get; set; }

    public Nullable<int> inserted_user_id { get; set; }

    /// <summary>
    /// An int rather than a bool, so besides null it can hold more than two values.
    /// </summary>
    public Nullable<int> change_password { get; set; }

    /// <summary>
    /// Kept as text, so nothing checks that it is a real date, and sorting it gives text order
    /// rather than time order.
    /// </summary>
    public string date_finished_books_received { get; set; }

    public string address2 { get; set; }

    public string device_type { get; set; }

    public string contract_numb { get; set; }

    public string zip { get; set; }

    public string state { get; set; }

    public string city { get; set; }

    /// <summary>
    /// A single nullable figure per author; unlike alltots, no period id is stored beside it.
    /// </summary>
    public Nullable<double> total_last_period { get; set; }

    public Nullable<bool> is_reset { get; set; }

    public Nullable<bool> is_send_invite { get; set; }



    public virtual ICollection<Messages> Messages { get; set; }

    public virtual ICollection<Orders> Orders { get; set; }

    public virtual admin admin { get; set; }

    public virtual AspNetUsers AspNetUsers { get; set; }

    public virtual country country { get; set; }

    public virtual ICollection<BillingAddress> BillingAddress { get; set; }

    public virtual ICollection<Invoices> Invoices { get; set; }

    public virtual ICollection<ShippingAddress> ShippingAddress { get; set; }

}

/// <summary>
/// Id is a long, while auther_id is a nullable int that matches authers.id; BillingState and
/// BillingCountry are ints, unlike the text state on authers.
/// </summary>
public class BillingAddress
{

    public long Id { get; set; }

    public Nullable<int> auther_id { get; set; }

    public string BillingFirstName { get; set; }

    public string BillingLastName { get; set; }

    public string BillingAddress1 { get; set; }

    public string BillingAddress2 { get; set; }

    public string BillingStreet { get; set; }

    public string BillingCity { get; set; }

    public Nullable<int> BillingState { get; set; }

    public Nullable<int> BillingCountry { get; set; }

    public Nullable<bool> Status { get; set; }

    public string Telephone { get; set; }

    public string Fax { get; set; }



    public virtual authers authers { get; set; }

}

/// <summary>
/// Has the same scalar fields as bookOld but no navigation property, so its author is reached only
/// through the auther_id number.
/// </summary>
public class book
{

    public int id { get; set; }

    public string imprint { get; set; }

    public string title { get; set; }

    public string sub_title { get; set; }

    public string bindings_due { get; set; }

    public string binding { get; set; }

    public Nullable<double> retail_price { get; set; }

    public string isbn13 { get; set; }

    public string additional_binding { get; set; }

    public string isbn13_for_additional_binding { get; set; }

    /// <summary>
    /// A price held as text, unlike the double retail_price, so it must be parsed before any
    /// arithmetic, and parsing empty or non-numeric text fails.
    /// </summary>
    public string retail_price_usd_for_additonal_binding { get; set; }

    public string eisbn { get; set; }

    public Nullable<double> ebook_retail_price { get; set; }

    public string earnings_scheme { get; set; }

    public Nullable<double> unpaid_earnings_amount { get; set; }

    public Nullable<bool> is_delete { get; set; }

    public Nullable<int> inserted_user { get; set; }

    public Nullable<System.DateTime> date { get; set; }

    public Nullable<int> auther_id { get; set; }

    public string image { get; set; }

    public string version { get; set; }

    public string date_finished_books_received { get; set; }

    public string Genre { get; set; }

    public string BookType_old { get; set; }

    public string BOOKPRICE_old { get; set; }

    public string E_bookPrice_old { get; set; }

}

/// <summary>
/// Mirrors book field for field and adds a link to one admin, which is the reverse side of
/// admin.bookOld.
/// </summary>
public class bookOld
{

    public int id { get; set; }

    public string imprint { get; set; }

    public string title { get; set; }

    public string sub_title { get; set; }

    public string bindings_due { get; set; }

    public string binding { get; set; }

    public Nullable<double> retail_price { get; set; }

    public string isbn13 { get; set; }

    public string additional_binding { get; set; }

    public string isbn13_for_additional_binding { get; set; }

    public string retail_price_usd_for_additonal_binding { get; set; }

    public string eisbn { get; set; }

    public Nullable<double> ebook_retail_price { get; set; }

    public string earnings_scheme { get; set; }

    public Nullable<double> unpaid_earnings_amount { get; set; }

    public Nullable<bool> is_delete { get; set; }

    public Nullable<int> inserted_user { get; set; }

    public Nullable<System.DateTime> date { get; set; }

    public Nullable<int> auther_id { get; set; }

    public string image { get; set; }

    public string version { get; set; }

    public string date_finished_books_received { get; set; }

    public string Genre { get; set; }

    public string BookType_old { get; set; }

    public string BOOKPRICE_old { get; set; }

    public string E_bookPrice_old { get; set; }



    public virtual admin admin { get; set; }

}

/// <summary>
/// An earnings total for one sku over a from_date to to_date span; period_id matches Periods.id,
/// and Periods is the object it points to.
/// </summary>
public class BookTotalForPeriod
{

    public int id { get; set; }

    public Nullable<int> period_id { get; set; }

    public Nullable<System.DateTime> from_date { get; set; }

    public Nullable<System.DateTime> to_date { get; set; }

    public string sku { get; set; }

    public Nullable<double> total_earnings { get; set; }

    public Nullable<bool> is_reset { get; set; }



    public virtual Periods Periods { get; set; }

}

/// <summary>
/// Nothing in the class stops several rows from sharing one author_id, so an author can have more
/// contract numbers than the single contract_numb held on authers.
/// </summary>
public class ContractNumbersAuthors
{

    public int id { get; set; }

    public Nullable<int> author_id { get; set; }

    public string contract_number { get; set; }

}

/// <summary>
/// A country row with its codes and names; authers lists the authors whose country_id points here.
/// </summary>
public class country
{

    public country()
    {

        // Starts the author set empty so a new country can take authors without a null check.
        this.authers = new HashSet<authers>();

    }


    public int id { get; set; }

    public string country_key { get; set; }

    public string iso { get; set; }

    public string country_en_name { get; set; }

    public string country_ar_name { get; set; }

    public string iso3 { get; set; }

    /// <summary>
    /// Text, so leading zeros are kept, and comparing it with a number needs a parse first.
    /// </summary>
    public string num_code { get; set; }

    public Nullable<bool> visible_on_list { get; set; }



    public virtual ICollection<authers> authers { get; set; }

}

/// <summary>
/// One log row for a cron run, holding its error text, when it happened, which cron ran, and an
/// optional email and user id.
/// </summary>
public class cronLog
{

    public int Id { get; set; }

    public string error { get; set; }

    public Nullable<System.DateTime> date { get; set; }

    public string cron { get; set; }

    public string email { get; set; }

    public Nullable<int> userId { get; set; }

}

/// <summary>
/// One sold book line, tied to its author through auther_id.
/// </summary>
public class Orders
{

    public int id { get; set; }

    public string order_number { get; set; }

    public string sku { get; set; }

    public string product { get; set; }

    /// <summary>
    /// Quantities are nullable doubles, so a count of 3 is stored as 3.0 and may also be null.
    /// </summary>
    public Nullable<double> quantity_ordered { get; set; }

    public Nullable<double> quantity_shipped { get; set; }

    public Nullable<double> quantity_returned { get; set; }

    /// <summary>
    /// Stored rather than computed here, so it can differ from quantity_shipped minus
    /// quantity_returned unless whoever writes the row keeps them in step.
    /// </summary>
    public Nullable<double> net_shipped { get; set; }

    public Nullable<double> total_price { get; set; }

    public Nullable<double> total_cost { get; set; }

    public Nullable<System.DateTime> date_created { get; set; }

    public Nullable<System.DateTime> order_date { get; set; }

    public Nullable<System.DateTime> date { get; set; }

    /// <summary>
    /// Text, unlike the three DateTime fields above it, so it cannot be compared as a date without
    /// parsing.
    /// </summary>
    public string date_shipped { get; set; }

    public string Name { get; set; }

    public string company { get; set; }

    public string comments { get; set; }

    public string local_sort_text1 { get; set; }

    public Nullable<bool> cancelled { get; set; }

    public Nullable<bool> is_delete { get; set; }

    /// <summary>
    /// No authers navigation sits beside this id, although authers.Orders holds the reverse side of
    /// the link.
    /// </summary>
    public Nullable<int> auther_id { get; set; }

}

/// <summary>
/// An imported order line whose book was not found.
/// </summary>
public class Temp_Orders
{

    public int id { get; set; }

    public string order_number { get; set; }

    public string sku { get; set; }

    public string product { get; set; }

    /// <summary>
    /// category appears here but not on Orders, while shipped, returned, cost and auther_id are
    /// absent, so a row here carries no author id.
    /// </summary>
    public string category { get; set; }

    public string Name { get; set; }

    public string local_sort_text1 { get; set; }

    public Nullable<double> quantity_ordered { get; set; }

    public Nullable<double> total_price { get; set; }

    public Nullable<System.DateTime> date_created { get; set; }

    public Nullable<System.DateTime> order_date { get; set; }

    public Nullable<System.DateTime> date { get; set; }

    public Nullable<bool> is_delete { get; set; }

}

public class Notifications
{

    public long id { get; set; }

    public string title { get; set; }

    public string message { get; set; }

    public string action { get; set; }

    /// <summary>
    /// A plain int, so it reads as 0 rather than null when it is unset.
    /// </summary>
    public int action_id { get; set; }

    public Nullable<int> auther_id { get; set; }

    /// <summary>
    /// Text, while price beside it is a nullable double.
    /// </summary>
    public string earning { get; set; }

    public Nullable<double> price { get; set; }

    public string sku { get; set; }

    public string order_number { get; set; }

    public Nullable<bool> is_read { get; set; }

    public Nullable<bool> is_delete { get; set; }

    public Nullable<System.DateTime> date { get; set; }

}

/// <summary>
/// A CP section an admin may be given.
/// </summary>
public class Links
{

    public Links()
    {

        // Starts the admin set empty so a new section can be given to admins at once.
        this.admin = new HashSet<admin>();

    }


    public int ID { get; set; }

    public string Name { get; set; }

    public string Url { get; set; }

    public Nullable<bool> Show { get; set; }



    public virtual ICollection<admin> admin { get; set; }

}

/// <summary>
/// date_from and date_to are "-MM-dd" texts that follow a year.
/// </summary>
public class Periods
{

    public int id { get; set; }

    /// <summary>
    /// Prefixing a four-digit year to this text gives a yyyy-MM-dd text that can then be parsed as
    /// a date.
    /// </summary>
    public string date_from { get; set; }

    public string date_to { get; set; }

}

/// <summary>
/// Named text values; value is a string, so any number or flag read from it needs parsing, and code
/// must handle a missing row.
/// </summary>
public class settings
{

    public int id { get; set; }

    public string text { get; set; }

    public string value { get; set; }

}

public class Subscribe
{

    public int id { get; set; }

    public string email { get; set; }

    public Nullable<System.DateTime> date { get; set; }

    /// <summary>
    /// Nullable, so null reads as neither deleted nor kept until code decides.
    /// </summary>
    public Nullable<bool> is_delete { get; set; }

}

/// <summary>
/// Sale types.
/// </summary>
public class scheme_1
{

    public int id { get; set; }

    /// <summary>
    /// The id is the key and text is the label to show.
    /// </summary>
    public string text { get; set; }

}

/// <summary>
/// Earnings schemes.
/// </summary>
public class scheme_2
{

    public int id { get; set; }

    public string text { get; set; }

}

public class Slider
{

    public int id { get; set; }

    public string title { get; set; }

    public string description { get; set; }

    public string image { get; set; }

    /// <summary>
    /// Nullable, as on the other tables, so a test against true treats null as not deleted.
    /// </summary>
    public Nullable<bool> is_delete { get; set; }

}

/// <summary>
/// Like BillingAddress without state, status, telephone or fax, and with no navigation to authers,
/// so the author is reached through auther_id.
/// </summary>
public class ShippingAddress
{

    public long Id { get; set; }

    public Nullable<int> auther_id { get; set; }

    public string ShippingFirstName { get; set; }

    public string ShippingLastName { get; set; }

    public string ShippingAddress1 { get; set; }

    public string ShippingAddress2 { get; set; }

    public string ShippingStreet { get; set; }

    public string ShippingCity { get; set; }

    public Nullable<int> ShippingCountry { get; set; }

}

/// <summary>
/// The sign-in users' table, as the CP reads it.
/// </summary>
public class AspNetUsers
{

    /// <summary>
    /// A string key, matched by the AspNetUserId text on admin and authers.
    /// </summary>
    public string Id { get; set; }

    public string Email { get; set; }

}

}
