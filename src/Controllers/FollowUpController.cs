/*
 * Returns follow-up lists for today, a single date or a date range. Each action fills a
 * FollowUpSearchViewModel with a SearchType and dates, passes it to the follow-up service, and
 * returns the Results the service fills in. The service also reports problems through an out
 * message: ByDate and BetweenDates turn any non-blank message into a 400, and Today returns
 * Results without looking at it. The controller owns the context it passes to the repository and
 * disposes it with itself.
 */
using System;
using System.Net;
using System.Web.Http;
using Vech_API.Data;
using Vech_API.Models;
using Vech_API.Repositories;
using Vech_API.Services;
using Vech_API.ViewModels;

namespace Vech_API.Controllers
{
    /// <summary>
    /// No route prefix, so every action carries its full route.
    /// </summary>
    public class FollowUpController : ApiController
    {
        private readonly ApplicationDbContext _context;
        private readonly IFollowUpService _followUpService;

        public FollowUpController()
        {
            _context = new ApplicationDbContext();
            _followUpService =
                new FollowUpService(
                    new FollowUpRepository(_context));
        }

        [HttpGet]
        [Route("api/FollowUp/Today")]
        public IHttpActionResult Today()
        {
            string message;
            FollowUpSearchViewModel viewModel =
                _followUpService.Search(
                    new FollowUpSearchViewModel
                    {
                        SearchType = "Today"
                    },
                    out message);

            // The out message is not inspected on this path.
            return Ok(viewModel.Results);
        }

        [HttpGet]
        [Route("api/FollowUp/ByDate")]
        public IHttpActionResult ByDate(DateTime date)
        {
            string message;
            // A single day is sent as a BetweenDates search whose FromDate and ToDate hold the
            // same value.
            FollowUpSearchViewModel viewModel =
                _followUpService.Search(
                    new FollowUpSearchViewModel
                    {
                        SearchType = "BetweenDates",
                        FromDate = date,
                        ToDate = date
                    },
                    out message);

            // Any non-blank message is treated as a failure, even if Results were filled.
            if (!string.IsNullOrWhiteSpace(message))
            {
                return Content(HttpStatusCode.BadRequest,
                    ApiResponse.Fail(message));
            }

            return Ok(viewModel.Results);
        }

        [HttpGet]
        [Route("api/FollowUp/BetweenDates")]
        public IHttpActionResult BetweenDates(DateTime fromDate, DateTime toDate)
        {
            string message;
            FollowUpSearchViewModel viewModel =
                _followUpService.Search(
                    new FollowUpSearchViewModel
                    {
                        SearchType = "BetweenDates",
                        FromDate = fromDate,
                        ToDate = toDate
                    },
                    out message);

            if (!string.IsNullOrWhiteSpace(message))
            {
                return Content(HttpStatusCode.BadRequest,
                    ApiResponse.Fail(message));
            }

            return Ok(viewModel.Results);
        }

        protected override void Dispose(bool disposing)
        {
            // Disposing the context also ends the repository's use of it.
            if (disposing && _context != null)
            {
                _context.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
