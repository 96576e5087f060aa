/*
 * Follow-up row in the followUpDetails table; customer name, mobile and vehicle details are stored
 * on the row itself rather than reached through a navigation property.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Vech_API.Models
{
    [Table("followUpDetails")]
    public class FollowUpDetails
    {
        [Key]
        public int FollowUpDetailId { get; set; }

        public int CustomerId { get; set; }
        /// <summary>
        /// Nullable, so a follow-up need not belong to a job card.
        /// </summary>
        public int? JobCardId { get; set; }

        public string CustomerName { get; set; }
        public string MobileNumber { get; set; }

        public string VehicleNumber { get; set; }
        public string VehicleName { get; set; }
        public string VehicleModel { get; set; }

        public string FollowUpComments { get; set; }
        public DateTime? NextServiceDate { get; set; }

        /// <summary>
        /// CreatedDate is required, and activity is an IsActive flag here rather than the RowStatus
        /// number other entities use.
        /// </summary>
        public DateTime CreatedDate { get; set; }
        public DateTime? UpdatedDate { get; set; }
        public bool IsActive { get; set; }
    }
}
