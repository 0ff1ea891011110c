/*
 * Holds one email with its sender, recipient, author, subject, body, attachment, send flag and
 * creation time.
 */
namespace tormeRia.Models
{
    using System;
    
    public partial class EmailJob
    {
        public long Id { get; set; }
        public string fromEmail { get; set; }
        public string autherName { get; set; }
        public Nullable<int> autherId { get; set; }
        public string toEmail { get; set; }
        public string subject { get; set; }
        public string msg { get; set; }
        public string attachment { get; set; }
        /// <summary>
        /// Null is distinct from false, and isSend == true is false for null, so a job whose flag
        /// was never set reads as unsent.
        /// </summary>
        public Nullable<bool> isSend { get; set; }
        public Nullable<System.DateTime> createAt { get; set; }
    }
}
