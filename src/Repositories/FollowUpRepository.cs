/*
 * Builds a follow-up list of active customers whose next service date falls in a given range. Each
 * customer is filled out with vehicle and service details from that customer's latest active job
 * card. Customers are read in one query, then one job-card query runs per customer, matched on
 * customer name and mobile number rather than on an id. A customer with no matching job card still
 * appears, with empty strings, a JobCardId of 0 and a null KmsCovered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vech_API.Data;
using Vech_API.Models;
using Vech_API.ViewModels;

namespace Vech_API.Repositories
{
    public class FollowUpRepository : IFollowUpRepository
    {
        private readonly ApplicationDbContext _context;

        public FollowUpRepository(ApplicationDbContext context)
        {
            _context = context;
        }

        /// <summary>
        /// The range is half-open: with from at midnight of day 1 and to at midnight of day 8, it
        /// covers seven full days and leaves out day 8.
        /// </summary>
        public IEnumerable<FollowUpResultViewModel> GetByNextServiceDateRange(DateTime fromDateInclusive, DateTime toDateExclusive)
        {
            // Customers without a NextServiceDate are left out. The sort by date, then by name, is
            // kept in the returned list.
            var customers = _context.Customers
                .Where(x => x.RowStatus == 1
                    && x.NextServiceDate.HasValue
                    && x.NextServiceDate.Value >= fromDateInclusive
                    && x.NextServiceDate.Value < toDateExclusive)
                .OrderBy(x => x.NextServiceDate)
                .ThenBy(x => x.CustomerName)
                .ToList();

            var result = new List<FollowUpResultViewModel>();
            foreach (var customer in customers)
            {
                // The latest card is the one with the newest JobDateTime. When two cards share a
                // timestamp, the higher JobCardId wins.
                var latestJob = _context.JobCards
                    .Where(x => x.RowStatus == 1
                        && x.CustomerName == customer.CustomerName
                        && x.MobileNumber == customer.MobileNumber)
                    .OrderByDescending(x => x.JobDateTime)
                    .ThenByDescending(x => x.JobCardId)
                    .FirstOrDefault();

                // Some pairs of properties carry the same value: NextService and NextServiceDate,
                // VehicleModel and VehicleName (both from ModelName), and RegNo and VehicleNumber.
                result.Add(new FollowUpResultViewModel
                {
                    CustomerId = customer.CustomerId,
                    JobCardId = latestJob == null ? 0 : latestJob.JobCardId,
                    JobCardNo = latestJob == null ? string.Empty : latestJob.JobCardNo,
                    NextService = customer.NextServiceDate,
                    NextServiceDate = customer.NextServiceDate,
                    CustomerName = customer.CustomerName,
                    MobileNumber = customer.MobileNumber,
                    Address = customer.Address,
                    VehicleModel = latestJob == null ? string.Empty : latestJob.ModelName,
                    VehicleName = latestJob == null ? string.Empty : latestJob.ModelName,
                    Color = latestJob == null ? string.Empty : latestJob.Color,
                    RegNo = latestJob == null ? string.Empty : latestJob.RegNo,
                    VehicleNumber = latestJob == null ? string.Empty : latestJob.RegNo,
                    FrameNo = latestJob == null ? string.Empty : latestJob.FrameNo,
                    EngineNo = latestJob == null ? string.Empty : latestJob.EngineNo,
                    KmsCovered = latestJob == null ? (int?)null : latestJob.KmsCovered,
                    ServiceType = latestJob == null ? string.Empty : latestJob.ServiceTypeName,
                    CreatedBy = latestJob == null ? string.Empty : latestJob.CreatedBy,
                    ModifiedBy = latestJob == null ? string.Empty : latestJob.ModifiedBy
                });
            }

            return result;
        }
    }
}
