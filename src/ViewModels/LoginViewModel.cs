/*
 * Login form input; the login id and password are both required, each with its own message.
 */
using System.ComponentModel.DataAnnotations;

namespace Vech_API.ViewModels
{
    public class LoginViewModel
    {
        [Required(ErrorMessage = "LoginId is required.")]
        public string LoginId { get; set; }

        [Required(ErrorMessage = "Password is required.")]
        public string Password { get; set; }
    }
}
