/*
 * Holds invoice-named fields (description, period, date range, file name, deletion flag) together
 * with author-named fields (name, email, contract number) in one flat object. It has no behaviour,
 * and its empty constructor leaves every property at its default, so each nullable member starts
 * as null.
 */
using System;
using System.Data.Entity;
using System.Web;
namespace tormeRia.Areas.CP.Controllers
{
    public class InvoicesAuthers
    {
        #region -Constructors-
        public InvoicesAuthers()
        {
        }
        #endregion
        #region --Properties--
        public Nullable<long> Row_ { get; set; }
        public int id { get; set; }
        public string description { get; set; }
        public Nullable<int> period { get; set; }
        public Nullable<System.DateTime> date { get; set; }
        public Nullable<bool> is_delete { get; set; }
        public Nullable<int> auther_id { get; set; }
        public string file_name { get; set; }
        public Nullable<System.DateTime> date_from { get; set; }
        public Nullable<System.DateTime> date_to { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string contract_numb { get; set; }
        #endregion
    }
}
