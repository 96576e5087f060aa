/*
 * Job card report filter and results: FilterType starts as "Today", from and to dates are
 * optional, and the job card list starts empty.
 */
using System;
using System.Collections.Generic;

namespace Vech_API.ViewModels
{
    public class JobCardReportViewModel
    {
        public JobCardReportViewModel()
        {
            FilterType = "Today";
            JobCards = new List<JobCardListViewModel>();
        }

        public string FilterType { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        public List<JobCardListViewModel> JobCards { get; set; }
    }
}
