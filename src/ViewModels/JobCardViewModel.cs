/*
 * Job card form covering the job date, customer, vehicle, service type, payment and line items,
 * with required-field and range rules on the fields that carry them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Vech_API.ViewModels
{
    public class JobCardViewModel
    {
        /// <summary>
        /// LineItems is left null here, unlike the result lists in the other view models, so code
        /// that reads it must allow for null.
        /// </summary>
        public JobCardViewModel()
        {
        }

        public int JobCardId { get; set; }

        public string JobCardNo { get; set; }

        [Required(ErrorMessage = "Job Date Time is required.")]
        public DateTime JobDateTime { get; set; }

        public DateTime? DeliveryTime { get; set; }
        public DateTime? NextService { get; set; }
        public DateTime? NextServiceDate { get; set; }
        public string Notes { get; set; }

        [Required(ErrorMessage = "Customer Name is required.")]
        public string CustomerName { get; set; }

        [Required(ErrorMessage = "Mobile Number is required.")]
        public string MobileNumber { get; set; }

        public string Address { get; set; }
        public string ModelName { get; set; }
        public string Color { get; set; }

        [Required(ErrorMessage = "Reg No is required.")]
        public string RegNo { get; set; }

        public string FrameNo { get; set; }
        public string EngineNo { get; set; }

        /// <summary>
        /// Range skips null, so an empty value passes; a given value must be 0 to 999999999.
        /// </summary>
        [Range(0, 999999999, ErrorMessage = "Kms Covered should be numeric.")]
        public int? KmsCovered { get; set; }

        public int? ServiceTypeId { get; set; }
        public string ServiceTypeName { get; set; }

        /// <summary>
        /// TotalAmount and BalanceAmount carry no validation rule; only PaidAmount is
        /// range-checked.
        /// </summary>
        public decimal TotalAmount { get; set; }

        [Range(0, 999999999, ErrorMessage = "Paid Amount should be 0 or greater.")]
        public decimal PaidAmount { get; set; }

        public decimal BalanceAmount { get; set; }

        public string PaymentMode { get; set; }
        /// <summary>
        /// PaymentDate and TransactionNo are optional, and no rule ties them to PaymentMode.
        /// </summary>
        public DateTime? PaymentDate { get; set; }
        public string TransactionNo { get; set; }

        public string CreatedBy { get; set; }
        public string CreatedByRole { get; set; }
        public string ModifiedBy { get; set; }
        public string ModifiedByRole { get; set; }

        public List<JobCardLineItemViewModel> LineItems { get; set; }
    }
}
