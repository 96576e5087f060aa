/*
 * Declares job card operations: lookups, loading an edit model, number generation, saving with or
 * without the current user's name and role, deletion, list searches and suggestions, and print
 * details.
 */
using System;
using System.Collections.Generic;
using Vech_API.Models;
using Vech_API.ViewModels;

namespace Vech_API.Services
{
    public interface IJobCardService
    {
        IEnumerable<JobCard> GetAll();
        JobCard GetById(int jobCardId);
        JobCardViewModel GetForEdit(int jobCardId);
        string GenerateJobCardNo();
        bool Save(JobCardViewModel model, string currentUserName, string currentUserRole, out string message);

        /// <summary>
        /// This overload has no user name or role; both Save forms report success with an out
        /// message.
        /// </summary>
        bool Save(JobCardViewModel model, out string message);
        bool Delete(int jobCardId, out string message);

        IEnumerable<JobCardListViewModel> SearchJobCards(string mobileNumber, string vehicleNumber);
        IEnumerable<JobCardListViewModel> GetMobileNumberSuggestions(string term);
        IEnumerable<JobCardListViewModel> GetVehicleNumberSuggestions(string term);
        IEnumerable<JobCardListViewModel> GetTodayJobCards();
        IEnumerable<JobCardListViewModel> GetJobCardsByDateRange(DateTime fromDate, DateTime toDate);

        /// <summary>
        /// The caller passes the shop details along with the job card id.
        /// </summary>
        JobCardVehiclePrintViewModel GetJobCardVehiclePrintDetails(int jobCardId, ShopDetails shopDetails);
    }
}
