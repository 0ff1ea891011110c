/*
 * Holds one invoice as flat data: every scalar property of Invoices, plus name, email and
 * contract_numb, and a leading Row_ value.
 */
namespace tormeRia.Models
{
    using System;
    
    public partial class GetInvoicesByFilter_Result
    {
        /// <summary>
        /// Row_ is a nullable long, unlike the int id, so code that reads it must handle null.
        /// </summary>
        public Nullable<long> Row_ { get; set; }
        public int id { get; set; }
        public string description { get; set; }
        public Nullable<int> period { get; set; }
        public Nullable<System.DateTime> date { get; set; }
        public Nullable<bool> is_delete { get; set; }
        public Nullable<int> auther_id { get; set; }
        public string file_name { get; set; }
        public Nullable<System.DateTime> date_from { get; set; }
        public Nullable<System.DateTime> date_to { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string contract_numb { get; set; }
    }
}
