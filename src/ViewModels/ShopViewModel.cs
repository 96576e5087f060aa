/*
 * Shop profile form: the shop name, LoginId and Password are required, and MobileNumber, Address,
 * GSTNo and UPIId are optional text.
 */
using System.ComponentModel.DataAnnotations;

namespace Vech_API.ViewModels
{
    public class ShopViewModel
    {
        public int ShopId { get; set; }

        [Required(ErrorMessage = "Shop Name is required.")]
        public string ShopName { get; set; }

        public string MobileNumber { get; set; }
        public string Address { get; set; }
        public string GSTNo { get; set; }
        public string UPIId { get; set; }

        [Required(ErrorMessage = "LoginId is required.")]
        public string LoginId { get; set; }

        [Required(ErrorMessage = "Password is required.")]
        public string Password { get; set; }
    }
}
