/*
 * Shop profile and sign-in record in the ShopDetails table: contact, GST and UPI details plus
 * LoginId and Password.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Vech_API.Models
{
    [Table("ShopDetails")]
    public class ShopDetails
    {
        [Key]
        public int ShopId { get; set; }
        public string ShopName { get; set; }
        public string MobileNumber { get; set; }
        public string Address { get; set; }
        public string GSTNo { get; set; }
        public string UPIId { get; set; }
        public string LoginId { get; set; }
        /// <summary>
        /// The repositories pass this value as the stored side to PasswordHasher.Verify rather than
        /// comparing it directly.
        /// </summary>
        public string Password { get; set; }
        public DateTime? InsertedDate { get; set; }
        public DateTime? UpdatedDate { get; set; }
        public int RowStatus { get; set; }
    }
}
