/*
 * Stores and queries job cards and their line items through the Entity Framework context. Rows
 * with RowStatus 1 are active and rows with RowStatus 0 are soft-deleted. Searches and suggestions
 * return the newest first, ordered by JobDateTime with ties broken by the higher JobCardId. All
 * writes, soft deletes of line items included, are only staged on the context until Save runs. A
 * caller can therefore soft-delete old line items, insert new ones and save once.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Vech_API.Data;
using Vech_API.Models;

namespace Vech_API.Repositories
{
    public class JobCardRepository : IJobCardRepository
    {
        private readonly ApplicationDbContext _context;

        public JobCardRepository(ApplicationDbContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Ordered by JobCardId descending, not by the date-based order that the search methods
        /// use.
        /// </summary>
        public IEnumerable<JobCard> GetAllActive()
        {
            return _context.JobCards
                .Where(x => x.RowStatus == 1)
                .OrderByDescending(x => x.JobCardId)
                .ToList();
        }

        public JobCard GetById(int jobCardId)
        {
            return _context.JobCards
                .FirstOrDefault(x => x.JobCardId == jobCardId && x.RowStatus == 1);
        }

        /// <summary>
        /// Include loads every related line item in the same query, whatever its RowStatus. GetById
        /// does not include them.
        /// </summary>
        public JobCard GetByIdWithLineItems(int jobCardId)
        {
            return _context.JobCards
                .Include(x => x.LineItems)
                .FirstOrDefault(x => x.JobCardId == jobCardId && x.RowStatus == 1);
        }

        public int GetNextJobCardSequence()
        {
            // Takes the highest JobCardId across all rows, soft-deleted ones included, and adds
            // one. If the highest id is 41 the result is 42, and an empty table gives 1.
            int currentMax = _context.JobCards.Any() ? _context.JobCards.Max(x => x.JobCardId) : 0;
            return currentMax + 1;
        }

        public void Insert(JobCard jobCard)
        {
            _context.JobCards.Add(jobCard);
        }

        public void Update(JobCard jobCard)
        {
            _context.Entry(jobCard).State = System.Data.Entity.EntityState.Modified;
        }

        public void InsertLineItem(JobCardLineItem lineItem)
        {
            _context.JobCardLineItems.Add(lineItem);
        }

        public void UpdateLineItem(JobCardLineItem lineItem)
        {
            _context.Entry(lineItem).State = System.Data.Entity.EntityState.Modified;
        }

        /// <summary>
        /// Marks each active line item of the card as deleted and stamps UpdatedDate. The rows stay
        /// in the table, and the changes wait for Save.
        /// </summary>
        public void SoftDeleteActiveLineItems(int jobCardId)
        {
            var items = _context.JobCardLineItems
                .Where(x => x.JobCardId == jobCardId && x.RowStatus == 1)
                .ToList();

            foreach (var item in items)
            {
                item.RowStatus = 0;
                item.UpdatedDate = DateTime.Now;
                _context.Entry(item).State = System.Data.Entity.EntityState.Modified;
            }
        }

        public IEnumerable<JobCard> SearchJobCards(string mobileNumber, string vehicleNumber)
        {
            // The mobile is only trimmed, while the vehicle number is also lowered, because only
            // RegNo is compared in lower case below.
            string mobile = (mobileNumber ?? string.Empty).Trim();
            string vehicle = (vehicleNumber ?? string.Empty).Trim().ToLower();

            var query = _context.JobCards.Where(x => x.RowStatus == 1);

            // Each filter applies only when its input is not blank, and the two are combined with
            // AND. When both inputs are blank, every active job card is returned.
            if (!string.IsNullOrWhiteSpace(mobile))
            {
                query = query.Where(x => x.MobileNumber != null && x.MobileNumber.Contains(mobile));
            }

            if (!string.IsNullOrWhiteSpace(vehicle))
            {
                query = query.Where(x => x.RegNo != null && x.RegNo.ToLower().Contains(vehicle));
            }

            return query.OrderByDescending(x => x.JobDateTime).ThenByDescending(x => x.JobCardId).ToList();
        }

        public IEnumerable<JobCard> GetMobileNumberSuggestions(string term, int maxResults)
        {
            string searchTerm = (term ?? string.Empty).Trim();
            var query = _context.JobCards
                .Where(x => x.RowStatus == 1
                    && x.MobileNumber != null
                    && x.MobileNumber != string.Empty);

            // A blank term returns the most recent cards that have a mobile number. Otherwise the
            // term can match the mobile number, the customer name or RegNo. Unlike the vehicle
            // variant, neither side is lowered here.
            if (!string.IsNullOrWhiteSpace(searchTerm))
            {
                query = query.Where(x => x.MobileNumber.Contains(searchTerm)
                    || (x.CustomerName != null && x.CustomerName.Contains(searchTerm))
                    || (x.RegNo != null && x.RegNo.Contains(searchTerm)));
            }

            // A maxResults of zero or less falls back to 10. Whole cards are returned without any
            // de-duplication, so the same mobile number can appear more than once.
            return query
                .OrderByDescending(x => x.JobDateTime)
                .ThenByDescending(x => x.JobCardId)
                .Take(maxResults <= 0 ? 10 : maxResults)
                .ToList();
        }

        public IEnumerable<JobCard> GetVehicleNumberSuggestions(string term, int maxResults)
        {
            string searchTerm = (term ?? string.Empty).Trim().ToLower();
            var query = _context.JobCards
                .Where(x => x.RowStatus == 1
                    && x.RegNo != null
                    && x.RegNo != string.Empty);

            // The lowered term is matched against the lowered RegNo and customer name, and against
            // the mobile number as stored.
            if (!string.IsNullOrWhiteSpace(searchTerm))
            {
                query = query.Where(x => x.RegNo.ToLower().Contains(searchTerm)
                    || (x.MobileNumber != null && x.MobileNumber.Contains(searchTerm))
                    || (x.CustomerName != null && x.CustomerName.ToLower().Contains(searchTerm)));
            }

            return query
                .OrderByDescending(x => x.JobDateTime)
                .ThenByDescending(x => x.JobCardId)
                .Take(maxResults <= 0 ? 10 : maxResults)
                .ToList();
        }

        /// <summary>
        /// Half-open range on JobDateTime, the same as the follow-up date query.
        /// </summary>
        public IEnumerable<JobCard> GetJobCardsByDateRange(DateTime fromDateInclusive, DateTime toDateExclusive)
        {
            return _context.JobCards
                .Where(x => x.RowStatus == 1
                    && x.JobDateTime >= fromDateInclusive
                    && x.JobDateTime < toDateExclusive)
                .OrderByDescending(x => x.JobDateTime)
                .ThenByDescending(x => x.JobCardId)
                .ToList();
        }

        /// <summary>
        /// Gives exactly the same result as GetByIdWithLineItems.
        /// </summary>
        public JobCard GetJobCardWithDetails(int jobCardId)
        {
            return GetByIdWithLineItems(jobCardId);
        }

        public void Save()
        {
            _context.SaveChanges();
        }
    }
}
