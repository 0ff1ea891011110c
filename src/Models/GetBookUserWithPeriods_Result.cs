/*
 * Holds one flat row that joins a period's from and to dates with a sku, its total_earnings and
 * is_reset flag, plus authorId, name, email and title.
 */
namespace tormeRia.Models
{
    using System;
    
    public partial class GetBookUserWithPeriods_Result
    {
        public int id { get; set; }
        /// <summary>
        /// period_id and both dates are nullable independently of each other, so any of them may be
        /// null.
        /// </summary>
        public Nullable<int> period_id { get; set; }
        public Nullable<System.DateTime> from_date { get; set; }
        public Nullable<System.DateTime> to_date { get; set; }
        public string sku { get; set; }
        public Nullable<double> total_earnings { get; set; }
        public Nullable<bool> is_reset { get; set; }
        public Nullable<int> authorId { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string title { get; set; }
    }
}
