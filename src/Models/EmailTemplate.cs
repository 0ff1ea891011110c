/*
 * Holds one named email template with a title, a message body, an integer type and a nullable
 * is_delete flag.
 */
namespace tormeRia.Models
{
    using System;
    
    public partial class EmailTemplate
    {
        public int id { get; set; }
        public string name { get; set; }
        public Nullable<bool> is_delete { get; set; }
        public string title { get; set; }
        public string msg { get; set; }
        public Nullable<int> type { get; set; }
    }
}
