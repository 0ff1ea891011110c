/*
 * Holds one question and answer tied to an author id, with a date, an inserted_id and three
 * nullable flags: active, is_read and is_public.
 */
namespace tormeRia.Models
{
    using System;
    
    public partial class FAQs
    {
        public int id { get; set; }
        public string question { get; set; }
        public Nullable<int> auther_id { get; set; }
        public string answer { get; set; }
        public Nullable<int> inserted_id { get; set; }
        public Nullable<bool> active { get; set; }
        public Nullable<System.DateTime> date { get; set; }
        public Nullable<bool> is_read { get; set; }
        public Nullable<bool> is_public { get; set; }
    }
}
