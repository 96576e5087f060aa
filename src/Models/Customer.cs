/*
 * Customer row in the Customers table keyed by CustomerId; the customer actions bind it directly
 * as the request body and return it as the response.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Vech_API.Models
{
    [Table("Customers")]
    public class Customer
    {
        [Key]
        public int CustomerId { get; set; }
        public string CustomerName { get; set; }
        public string MobileNumber { get; set; }
        public string Address { get; set; }
        /// <summary>
        /// Nullable, so the next-service-date action can clear it.
        /// </summary>
        public DateTime? NextServiceDate { get; set; }
        public DateTime? InsertedDate { get; set; }
        public DateTime? UpdatedDate { get; set; }
        public int RowStatus { get; set; }
    }
}
