/*
 * Holds sign-in form data: a return address for the external login list, and an email and password
 * that validation attributes require.
 */
using System.ComponentModel.DataAnnotations;

namespace tormeRia.Models
{
    public class ExternalLoginListViewModel
    {
        public string ReturnUrl { get; set; }
    }
}

namespace tormeRia.Models
{
    public class LoginViewModel
    {
        [Required]
        [EmailAddress]
        public string Email { get; set; }

        [Required]
        [DataType(DataType.Password)]
        public string Password { get; set; }
    }
}
