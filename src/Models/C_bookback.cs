/*
 * Holds one book record as plain settable properties with no behaviour: titles, bindings, ISBNs,
 * prices, an earnings scheme name, an author id and audit fields. Because the class is partial,
 * other declarations of C_bookback may add members.
 */
namespace tormeRia.Models
{
    using System;
    
    public partial class C_bookback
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
        /// Prices are stored two ways: retail_price, ebook_retail_price and unpaid_earnings_amount
        /// are nullable doubles, while this price and the _old price fields are strings, so any
        /// arithmetic on those must parse them first.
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
}
