/*
 * One job card line for input. Quantity must lie from 0.01 to 999999 and rate from 0 to 999999999,
 * while Amount carries no validation rule.
 */
using System.ComponentModel.DataAnnotations;

namespace Vech_API.ViewModels
{
    public class JobCardLineItemViewModel
    {
        public int JobCardLineItemId { get; set; }
        public string Description { get; set; }

        [Range(0.01, 999999, ErrorMessage = "Quantity should be greater than 0.")]
        public decimal Quantity { get; set; }

        [Range(0, 999999999, ErrorMessage = "Rate should be 0 or greater.")]
        public decimal Rate { get; set; }

        public decimal Amount { get; set; }
    }
}
