/*
 * One charged line of a job card in the JobCardLineItems table, linked to its card through
 * JobCardId.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Vech_API.Models
{
    [Table("JobCardLineItems")]
    public class JobCardLineItem
    {
        [Key]
        public int JobCardLineItemId { get; set; }
        public int JobCardId { get; set; }
        public string Description { get; set; }
        public decimal Quantity { get; set; }
        public decimal Rate { get; set; }
        /// <summary>
        /// Stored separately from Quantity and Rate; nothing here computes it, so 2 at 150 gives
        /// 300 only if the caller sets it.
        /// </summary>
        public decimal Amount { get; set; }
        public DateTime? InsertedDate { get; set; }
        public DateTime? UpdatedDate { get; set; }
        public int RowStatus { get; set; }

        /// <summary>
        /// Names JobCardId as the foreign key for this navigation, pairing it with
        /// JobCard.LineItems.
        /// </summary>
        [ForeignKey("JobCardId")]
        public virtual JobCard JobCard { get; set; }
    }
}
