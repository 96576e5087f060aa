/*
 * Turns a follow-up search into a day range and fills the model's results with the repository's
 * rows whose next service date falls in that range. BetweenDates, matched case-insensitively,
 * needs both dates, in order; any other or blank search type means today. A failed check returns
 * the model with an empty result list and a message.
 */
using System;
using System.Linq;
using Vech_API.Repositories;
using Vech_API.ViewModels;

namespace Vech_API.Services
{
    public class FollowUpService : IFollowUpService
    {
        private const string TodaySearchType = "Today";
        private const string BetweenDatesSearchType = "BetweenDates";

        private readonly IFollowUpRepository _followUpRepository;

        public FollowUpService(IFollowUpRepository followUpRepository)
        {
            _followUpRepository = followUpRepository;
        }

        public FollowUpSearchViewModel Search(FollowUpSearchViewModel model, out string message)
        {
            message = string.Empty;
            model = model ?? new FollowUpSearchViewModel();
            model.SearchType = string.IsNullOrWhiteSpace(model.SearchType) ? TodaySearchType : model.SearchType.Trim();
            // Results are reset first, so a failed check never returns results the caller sent in.
            model.Results = new System.Collections.Generic.List<FollowUpResultViewModel>();

            DateTime fromDate;
            DateTime toDateExclusive;

            if (string.Equals(model.SearchType, BetweenDatesSearchType, StringComparison.OrdinalIgnoreCase))
            {
                if (!model.FromDate.HasValue)
                {
                    message = "From Date is required.";
                    return model;
                }

                if (!model.ToDate.HasValue)
                {
                    message = "To Date is required.";
                    return model;
                }

                if (model.FromDate.Value.Date > model.ToDate.Value.Date)
                {
                    message = "From Date cannot be greater than To Date.";
                    return model;
                }

                fromDate = model.FromDate.Value.Date;
                // The end is exclusive and times are dropped. From 1 March 15:30 and To 3 March
                // give 1 March 00:00 up to 4 March 00:00, which covers the whole last day.
                toDateExclusive = model.ToDate.Value.Date.AddDays(1);
            }
            else
            {
                // An unrecognised type is rewritten to Today, so the returned model shows the
                // search that actually ran.
                model.SearchType = TodaySearchType;
                fromDate = DateTime.Today;
                toDateExclusive = DateTime.Today.AddDays(1);
            }

            model.Results = _followUpRepository.GetByNextServiceDateRange(fromDate, toDateExclusive).ToList();
            return model;
        }
    }
}
