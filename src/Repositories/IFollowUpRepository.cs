/*
 * Declares a follow-up query over a next-service date range, start inclusive and end exclusive by
 * parameter name.
 */
using System.Collections.Generic;
using Vech_API.ViewModels;

namespace Vech_API.Repositories
{
    public interface IFollowUpRepository
    {
        IEnumerable<FollowUpResultViewModel> GetByNextServiceDateRange(System.DateTime fromDateInclusive, System.DateTime toDateExclusive);
    }
}
