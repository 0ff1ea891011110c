/*
 * Holds one named earnings scheme with a text value for each sales channel: consumer, retailer,
 * ebook, author and promotional orders. Every channel value is a string, so numeric use requires
 * parsing.
 */
namespace tormeRia.Models
{
    public partial class Earnings_Scheme_1
    {
        public int id { get; set; }
        public string earnings_scheme { get; set; }
        public string direct__to_consumer { get; set; }
        public string direct_to_retailer { get; set; }
        public string ebook_direct_to_consumer { get; set; }
        public string ebook_to_retailer { get; set; }
        public string author_orders { get; set; }
        public string promotional_orders { get; set; }
    }
}
