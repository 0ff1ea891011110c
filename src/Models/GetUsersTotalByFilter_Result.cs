/*
 * Holds one user row with contact, address, account, device and contract fields, plus
 * total_last_period, is_reset and is_send_invite values. It is a flat set of settable properties
 * with no behaviour or validation.
 */
namespace tormeRia.Models
{
    using System;
    
    public partial class GetUsersTotalByFilter_Result
    {
        public int id { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string password { get; set; }
        public string phone { get; set; }
        public string address { get; set; }
        public Nullable<int> country_id { get; set; }
        public Nullable<int> num_books { get; set; }
        public string image { get; set; }
        public Nullable<bool> is_delete { get; set; }
        public Nullable<System.DateTime> date { get; set; }
        public string fcm_token { get; set; }
        public string device_token { get; set; }
        public string AspNetUserId { get; set; }
        public Nullable<int> inserted_user_id { get; set; }
        /// <summary>
        /// change_password is a nullable int rather than a bool, so the type does not limit its
        /// values to two states.
        /// </summary>
        public Nullable<int> change_password { get; set; }
        public string date_finished_books_received { get; set; }
        public string address2 { get; set; }
        public string device_type { get; set; }
        public string contract_numb { get; set; }
        public string zip { get; set; }
        public string state { get; set; }
        public string city { get; set; }
        /// <summary>
        /// total_last_period is a nullable double, so null and 0 are distinct values.
        /// </summary>
        public Nullable<double> total_last_period { get; set; }
        public Nullable<bool> is_reset { get; set; }
        public Nullable<bool> is_send_invite { get; set; }
    }
}
