/*
 * Holds one earnings value for a sku, linked to scheme_1 and scheme_2 both by nullable ids and by
 * virtual navigation properties.
 */
namespace tormeRia.Models
{
    using System;
    
    public partial class Earnings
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
