/*
 * Holds one device token registered to a customer, with its registration date and IP. CustomerId
 * is non-nullable, so it is 0 when unset.
 */
namespace tormeRia.Models
{
    using System;
    
    public partial class devices
    {
        public int DeviceId { get; set; }
        public int CustomerId { get; set; }
        public string Device_Token { get; set; }
        public Nullable<System.DateTime> RegisterDate { get; set; }
        public string RegisterIP { get; set; }
    }
}
