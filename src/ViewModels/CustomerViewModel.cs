/*
 * Customer form model: an id, plus a name and mobile number with required-field messages, an
 * optional address, and a customer list that the constructor starts as empty.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Vech_API.Models;

namespace Vech_API.ViewModels
{
    public class CustomerViewModel
    {
        public CustomerViewModel()
        {
            Customers = new List<Customer>();
        }

        public int CustomerId { get; set; }

        [Required(ErrorMessage = "Customer Name is required.")]
        public string CustomerName { get; set; }

        [Required(ErrorMessage = "Mobile Number is required.")]
        public string MobileNumber { get; set; }

        public string Address { get; set; }

        public IEnumerable<Customer> Customers { get; set; }
    }
}
