/*
 * Carries a single settable Purpose string and has no other members.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Web;

namespace tormeRia.Models
{
    public class FactorViewModel
    {
        public string Purpose { get; set; }
    }
}
