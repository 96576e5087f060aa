/*
 * Job card search by mobile or vehicle number, with a result list that starts empty and an
 * IsSearched flag.
 */
using System.Collections.Generic;

namespace Vech_API.ViewModels
{
    public class JobCardSearchViewModel
    {
        public JobCardSearchViewModel()
        {
            Results = new List<JobCardListViewModel>();
        }

        public string MobileNumber { get; set; }
        public string VehicleNumber { get; set; }
        public List<JobCardListViewModel> Results { get; set; }
        public bool IsSearched { get; set; }
    }
}
