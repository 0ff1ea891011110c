/*
 * Holds one invoice with a description, file name, dates and is_delete flag, tied to a period and
 * an author.
 */
namespace tormeRia.Models
{
    using System;
    
    public partial class Invoices
    {
        public int id { get; set; }
        public string description { get; set; }
        public Nullable<int> period { get; set; }
        public Nullable<System.DateTime> date { get; set; }
        public Nullable<bool> is_delete { get; set; }
        public Nullable<int> auther_id { get; set; }
        public string file_name { get; set; }
        public Nullable<System.DateTime> date_from { get; set; }
        public Nullable<System.DateTime> date_to { get; set; }
    
        /// <summary>
        /// These navigation properties sit beside the nullable period and auther_id values. Nothing
        /// in this class keeps each pair in step.
        /// </summary>
        public virtual Periods Periods { get; set; }
        public virtual authers authers { get; set; }
    }
}
