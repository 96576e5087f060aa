/*
 * One row in the job card lists used by the report and search models. It holds the job dates,
 * customer and vehicle fields, the service type name, the total, paid and balance amounts, the
 * payment mode, and the creator and modifier with their roles.
 */
using System;

namespace Vech_API.ViewModels
{
    public class JobCardListViewModel
    {
        public int JobCardId { get; set; }
        public string JobCardNo { get; set; }
        public DateTime JobDateTime { get; set; }
        public DateTime? DeliveryTime { get; set; }
        public DateTime? NextService { get; set; }
        public DateTime? NextServiceDate { get; set; }
        public string Notes { get; set; }
        public string CustomerName { get; set; }
        public string MobileNumber { get; set; }
        public string RegNo { get; set; }
        public string ModelName { get; set; }
        public string ServiceTypeName { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal PaidAmount { get; set; }
        public decimal BalanceAmount { get; set; }
        public string PaymentMode { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedByRole { get; set; }
        public string ModifiedBy { get; set; }
        public string ModifiedByRole { get; set; }
    }
}
