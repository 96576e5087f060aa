/*
 * Body carrying a login id and password for sign-in.
 */
namespace Vech_API.Models
{
    public class LoginRequest
    {
        public string LoginId { get; set; }
        public string Password { get; set; }
    }
}
