using System.Collections.Generic;
using Vech_API.Models;

namespace Vech_API.Repositories
{
    /// <summary>
    /// As the parameter names show, the date range query includes the start and excludes the end.
    /// </summary>
    public interface IJobCardRepository
    {
        IEnumerable<JobCard> GetAllActive();
        JobCard GetById(int jobCardId);
        JobCard GetByIdWithLineItems(int jobCardId);
        int GetNextJobCardSequence();
        void Insert(JobCard jobCard);
        void Update(JobCard jobCard);
        void InsertLineItem(JobCardLineItem lineItem);
        void UpdateLineItem(JobCardLineItem lineItem);
        /// <summary>
        /// This takes a card id, not line item ids, and affects only that card's active line items.
        /// </summary>
        void SoftDeleteActiveLineItems(int jobCardId);

        /// <summary>
        /// Searches job cards by mobileNumber and/or vehicleNumber (RegNo).
        /// </summary>
        IEnumerable<JobCard> SearchJobCards(string mobileNumber, string vehicleNumber);

        /// <summary>
        /// Returns up to "maxResults" autocomplete suggestions for mobile number field.
        /// </summary>
        IEnumerable<JobCard> GetMobileNumberSuggestions(string term, int maxResults);

        /// <summary>
        /// Returns up to "maxResults" autocomplete suggestions for vehicle number (RegNo) field.
        /// </summary>
        IEnumerable<JobCard> GetVehicleNumberSuggestions(string term, int maxResults);

        /// <summary>
        /// Returns job cards within the given date range.
        /// </summary>
        IEnumerable<JobCard> GetJobCardsByDateRange(System.DateTime fromDateInclusive, System.DateTime toDateExclusive);

        /// <summary>
        /// Gets complete job card details with related information.
        /// </summary>
        JobCard GetJobCardWithDetails(int jobCardId);

        /// <summary>
        /// Save is separate from the insert and update methods, so a card and its line items can be
        /// staged and then persisted in one call.
        /// </summary>
        void Save();
    }
}
