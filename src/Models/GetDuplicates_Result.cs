/*
 * Holds one row pairing an order_number and sku with an author id and a nullable count1.
 */
namespace tormeRia.Models
{
    using System;
    
    public partial class GetDuplicates_Result
    {
        public string order_number { get; set; }
        public string sku { get; set; }
        public Nullable<int> auther_id { get; set; }
        public Nullable<int> count1 { get; set; }
    }
}
