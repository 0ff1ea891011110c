/*
 * Holds one titled message for an author, with a date, an integer type, a deleted flag and a
 * virtual authers navigation property beside the nullable auther_id.
 */
namespace tormeRia.Models
{
    using System;
    
    public partial class Messages
    {
        public int id { get; set; }
        public Nullable<int> auther_id { get; set; }
        public string message { get; set; }
        public string title { get; set; }
        public Nullable<System.DateTime> date { get; set; }
        public Nullable<bool> deleted { get; set; }
        public Nullable<int> type { get; set; }
    
        public virtual authers authers { get; set; }
    }
}
