/*
 * Service job header in the JobCards table. It keeps its own copies of customer and vehicle
 * details, the service type as both id and name, payment totals and creator/modifier names and
 * roles. Its charged lines are reached through LineItems.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Vech_API.Models
{
    [Table("JobCards")]
    public class JobCard
    {
        [Key]
        public int JobCardId { get; set; }
        /// <summary>
        /// Text card number, separate from the numeric key JobCardId.
        /// </summary>
        public string JobCardNo { get; set; }
        public DateTime JobDateTime { get; set; }
        public DateTime? DeliveryTime { get; set; }
        public string Notes { get; set; }

        public string CustomerName { get; set; }
        public string MobileNumber { get; set; }
        public string Address { get; set; }

        public string ModelName { get; set; }
        public string Color { get; set; }
        public string RegNo { get; set; }
        public string FrameNo { get; set; }
        public string EngineNo { get; set; }
        public int? KmsCovered { get; set; }

        /// <summary>
        /// The id is nullable and the name is stored beside it, so the card keeps a name even with
        /// no linked service type.
        /// </summary>
        public int? ServiceTypeId { get; set; }
        public string ServiceTypeName { get; set; }

        /// <summary>
        /// All three amounts are stored; nothing in this class keeps BalanceAmount equal to
        /// TotalAmount minus PaidAmount.
        /// </summary>
        public decimal TotalAmount { get; set; }
        public decimal PaidAmount { get; set; }
        public decimal BalanceAmount { get; set; }

        public string PaymentMode { get; set; }
        public DateTime? PaymentDate { get; set; }
        public string TransactionNo { get; set; }

        public string CreatedBy { get; set; }
        public string CreatedByRole { get; set; }

        public string ModifiedBy { get; set; }
        public string ModifiedByRole { get; set; }
        public DateTime? InsertedDate { get; set; }
        public DateTime? UpdatedDate { get; set; }
        public int RowStatus { get; set; }

        /// <summary>
        /// virtual lets EF6 lazy-load the lines through a proxy; nothing here initialises the
        /// collection, so it is null on a new instance.
        /// </summary>
        public virtual ICollection<JobCardLineItem> LineItems { get; set; }
    }
}
