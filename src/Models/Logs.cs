/*
 * Holds one logged action with its table, action, time and IP.
 */
namespace tormeRia.Models
{
    using System;
    
    public partial class Logs
    {
        public int ID { get; set; }
        /// <summary>
        /// AdminID and TransitionAt are non-nullable, so an entry left unset holds 0 and
        /// DateTime.MinValue.
        /// </summary>
        public int AdminID { get; set; }
        public string TableName { get; set; }
        public string Action { get; set; }
        public System.DateTime TransitionAt { get; set; }
        public string IP { get; set; }
    }
}
