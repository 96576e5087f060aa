/*
 * Carries a follow-up search request and its answer: the search type, which starts as "Today",
 * optional dates used by the BetweenDates type, and a result list that starts empty. Each
 * FollowUpResultViewModel row joins customer, job card and vehicle details with who created or
 * modified the record.
 */
using System;
using System.Collections.Generic;

namespace Vech_API.ViewModels
{
    public class FollowUpSearchViewModel
    {
        public FollowUpSearchViewModel()
        {
            SearchType = "Today";
            Results = new List<FollowUpResultViewModel>();
        }

        /// <summary>
        /// FollowUpService reads "BetweenDates" case-insensitively and treats any other value as
        /// Today.
        /// </summary>
        public string SearchType { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        public List<FollowUpResultViewModel> Results { get; set; }
    }

    public class FollowUpResultViewModel
    {
        public int CustomerId { get; set; }
        public int JobCardId { get; set; }
        public string JobCardNo { get; set; }
        public DateTime? NextService { get; set; }
        public DateTime? NextServiceDate { get; set; }
        public string CustomerName { get; set; }
        public string MobileNumber { get; set; }
        public string Address { get; set; }
        public string VehicleNumber { get; set; }
        public string VehicleName { get; set; }
        public string VehicleModel { get; set; }
        public string Color { get; set; }
        public string RegNo { get; set; }
        public string FrameNo { get; set; }
        public string EngineNo { get; set; }
        public int? KmsCovered { get; set; }
        public string ServiceType { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
    }
}
