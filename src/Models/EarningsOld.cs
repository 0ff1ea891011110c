/*
 * Has the same properties as Earnings as a separate type: a sku, a nullable value, two nullable
 * scheme ids and matching virtual navigation properties.
 */
namespace tormeRia.Models
{
    using System;
    
    public partial class EarningsOld
    {
        public int id { get; set; }
        public Nullable<int> id_scheme_1 { get; set; }
        public Nullable<int> id_scheme_2 { get; set; }
        public Nullable<double> value { get; set; }
        public string sku { get; set; }
    
        public virtual scheme_1 scheme_1 { get; set; }
        public virtual scheme_2 scheme_2 { get; set; }
    }
}
