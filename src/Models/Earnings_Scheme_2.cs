/*
 * Holds one row keyed by id, with string values for ellavio_pod, caldatec, caldatec_full_color,
 * ellavio_classic and other.
 */
namespace tormeRia.Models
{
    public partial class Earnings_Scheme_2
    {
        public int id { get; set; }
        public string ellavio_pod { get; set; }
        public string caldatec { get; set; }
        public string caldatec_full_color { get; set; }
        public string ellavio_classic { get; set; }
        public string other { get; set; }
    }
}
