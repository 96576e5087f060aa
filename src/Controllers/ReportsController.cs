/*
 * Serves read-only job card reports over HTTP: today's cards, the cards between two dates, and one
 * card's details. Each controller instance builds its own database context and a job card service
 * wired from repositories over that one context, and it releases the context when it is disposed.
 * Any exception becomes a 500 with a fixed message and no exception detail.
 */
using System;
using System.Net;
using System.Web.Http;
using Vech_API.Data;
using Vech_API.Models;
using Vech_API.Repositories;
using Vech_API.Services;

namespace Vech_API.Controllers
{
    public class ReportsController : ApiController
    {
        private readonly ApplicationDbContext _context;
        private readonly IJobCardService _jobCardService;

        public ReportsController()
        {
            // The job card, customer and item repositories all receive this same context, so they
            // share one unit of work per controller instance.
            _context = new ApplicationDbContext();
            _jobCardService = new JobCardService(
                new JobCardRepository(_context),
                new CustomerService(new CustomerRepository(_context)),
                new ItemService(new ItemRepository(_context)));
        }

        [HttpGet]
        [Route("api/Reports/JobCardsToday")]
        public IHttpActionResult JobCardsToday()
        {
            try
            {
                return Ok(_jobCardService.GetTodayJobCards());
            }
            catch
            {
                return Content(HttpStatusCode.InternalServerError, ApiResponse.Fail("Unable to load today's job card report."));
            }
        }

        [HttpGet]
        [Route("api/Reports/JobCardsBetweenDates")]
        public IHttpActionResult JobCardsBetweenDates(DateTime fromDate, DateTime toDate)
        {
            try
            {
                // Only the date parts are compared, so a same-day range passes whatever its times,
                // for example from 18:00 to 09:00 on one day. Both full values then go to the
                // service unchanged.
                if (fromDate.Date > toDate.Date)
                {
                    return Content(HttpStatusCode.BadRequest, ApiResponse.Fail("From Date cannot be greater than To Date."));
                }

                return Ok(_jobCardService.GetJobCardsByDateRange(fromDate, toDate));
            }
            catch
            {
                return Content(HttpStatusCode.InternalServerError, ApiResponse.Fail("Unable to load job card report."));
            }
        }

        [HttpGet]
        [Route("api/Reports/JobCardDetails/{id}")]
        public IHttpActionResult JobCardDetails(int id)
        {
            try
            {
                var job = _jobCardService.GetForEdit(id);
                // A missing card yields a bare 404 with no ApiResponse body.
                if (job == null)
                {
                    return NotFound();
                }

                return Ok(job);
            }
            catch
            {
                return Content(HttpStatusCode.InternalServerError, ApiResponse.Fail("Unable to load job card details."));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _context != null)
            {
                _context.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
