/*
 * Holds one flat result row of contact details, a contract number, a nullable total and the
 * is_delete and is_reset flags. It has no id property.
 */
namespace tormeRia.Models
{
    using System;
    
    public partial class GetBookByUserId_Result
    {
        public string name { get; set; }
        public string email { get; set; }
        public Nullable<bool> is_delete { get; set; }
        public string contract_numb { get; set; }
        public Nullable<double> total { get; set; }
        public Nullable<bool> is_reset { get; set; }
        public string phone { get; set; }
        public string address { get; set; }
    }
}
