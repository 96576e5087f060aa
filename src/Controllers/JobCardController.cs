/*
 * Serves job cards: today's list, loading, saving and deleting single cards, vehicle and mobile
 * number suggestions, searches, and PDF downloads. The constructor creates one context and builds
 * the customer, item and job-card repositories on it. These feed JobCardService along with
 * CustomerService and ItemService, so every service shares the same context and change tracking.
 * CRUD actions map service results to 400 or 404 and any exception to 500 with a fixed message.
 * The PDF actions instead return raw HttpResponseMessage objects carrying document bytes.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using Vech_API.Data;
using Vech_API.Models;
using Vech_API.Repositories;
using Vech_API.Services;
using Vech_API.ViewModels;

namespace Vech_API.Controllers
{
    /// <summary>
    /// Only the search and download actions carry Route attributes; Get, Post, Put and Delete have
    /// none of their own.
    /// </summary>
    public class JobCardController : ApiController
    {
        private readonly ApplicationDbContext _context;
        private readonly IJobCardService _jobCardService;

        public JobCardController()
        {
            _context = new ApplicationDbContext();

            ICustomerRepository customerRepository =
                new CustomerRepository(_context);

            IItemRepository itemRepository =
                new ItemRepository(_context);

            IJobCardRepository jobCardRepository =
                new JobCardRepository(_context);

            _jobCardService = new JobCardService(
                jobCardRepository,
                new CustomerService(customerRepository),
                new ItemService(itemRepository)
            );
        }

        /// <summary>
        /// Returns whatever GetTodayJobCards yields; which cards count as today's is decided inside
        /// the service.
        /// </summary>
        [HttpGet]
        public IHttpActionResult Get()
        {
            try
            {
                return Ok(_jobCardService.GetTodayJobCards());
            }
            catch
            {
                return Content(
                    HttpStatusCode.InternalServerError,
                    ApiResponse.Fail("Unable to load job cards."));
            }
        }

        /// <summary>
        /// A null from GetForEdit yields a bare 404 without an ApiResponse body, unlike the other
        /// failures in this controller.
        /// </summary>
        [HttpGet]
        public IHttpActionResult Get(int id)
        {
            try
            {
                var model = _jobCardService.GetForEdit(id);
                if (model == null)
                    return NotFound();

                return Ok(model);
            }
            catch
            {
                return Content(
                    HttpStatusCode.InternalServerError,
                    ApiResponse.Fail("Unable to load job card details."));
            }
        }

        /// <summary>
        /// The service sets message for both outcomes. On success the response reads
        /// model.JobCardId and model.JobCardNo after Save, so any values the service assigned to
        /// the view model appear there.
        /// </summary>
        [HttpPost]
        public IHttpActionResult Post(JobCardViewModel model)
        {
            try
            {
                string message;
                if (!_jobCardService.Save(model, out message))
                    return Content(
                        HttpStatusCode.BadRequest,
                        ApiResponse.Fail(message));

                return Ok(ApiResponse.SuccessResponse(
                    message,
                    new
                    {
                        model.JobCardId,
                        model.JobCardNo
                    }));
            }
            catch
            {
                return Content(
                    HttpStatusCode.InternalServerError,
                    ApiResponse.Fail("Unable to save job card."));
            }
        }

        [HttpPut]
        public IHttpActionResult Put(int id, JobCardViewModel model)
        {
            try
            {
                if (model == null)
                {
                    return Content(
                        HttpStatusCode.BadRequest,
                        ApiResponse.Fail("Invalid job card details."));
                }

                // The route id replaces any JobCardId in the body, so the Save shared with Post
                // receives the id of the card being edited.
                model.JobCardId = id;

                string message;
                if (!_jobCardService.Save(model, out message))
                {
                    return Content(
                        HttpStatusCode.BadRequest,
                        ApiResponse.Fail(message));
                }

                return Ok(ApiResponse.SuccessResponse(
                    message,
                    new
                    {
                        model.JobCardId,
                        model.JobCardNo
                    }));
            }
            catch
            {
                return Content(
                    HttpStatusCode.InternalServerError,
                    ApiResponse.Fail("Unable to update job card."));
            }
        }

        [HttpDelete]
        public IHttpActionResult Delete(int id)
        {
            try
            {
                string message;

                // Existence and any other delete rules are left to the service, which reports a
                // failure through message and a 400 here.
                if (!_jobCardService.Delete(id, out message))
                    return Content(
                        HttpStatusCode.BadRequest,
                        ApiResponse.Fail(message));

                return Ok(ApiResponse.SuccessResponse(message));
            }
            catch
            {
                return Content(
                    HttpStatusCode.InternalServerError,
                    ApiResponse.Fail("Unable to delete job card."));
            }
        }

        /// <summary>
        /// Absolute route outside any prefix; it returns vehicle number suggestions for the term,
        /// which defaults to empty text when the query omits it.
        /// </summary>
        [HttpGet]
        [Route("api/Vehicle/Search")]
        public IHttpActionResult SearchVehicle(string term = "")
        {
            try
            {
                return Ok(_jobCardService.GetVehicleNumberSuggestions(term));
            }
            catch
            {
                return Content(
                    HttpStatusCode.InternalServerError,
                    ApiResponse.Fail("Unable to search vehicle details."));
            }
        }

        [HttpGet]
        [Route("api/Mobile/Search")]
        public IHttpActionResult SearchMobile(string term = "")
        {
            try
            {
                return Ok(_jobCardService.GetMobileNumberSuggestions(term));
            }
            catch
            {
                return Content(
                    HttpStatusCode.InternalServerError,
                    ApiResponse.Fail("Unable to search mobile details."));
            }
        }

        /// <summary>
        /// Both filters are optional query values and are passed unchanged to SearchJobCards, which
        /// decides how empty values are treated.
        /// </summary>
        [HttpGet]
        [Route("api/JobCard/Search")]
        public IHttpActionResult Search(string mobileNumber = "", string vehicleNumber = "")
        {
            try
            {
                return Ok(_jobCardService.SearchJobCards(mobileNumber, vehicleNumber));
            }
            catch
            {
                return Content(
                    HttpStatusCode.InternalServerError,
                    ApiResponse.Fail("Unable to search job cards."));
            }
        }

        [HttpGet]
        [Route("api/JobCard/{id}/DownloadJobCardPdf")]
        public HttpResponseMessage DownloadJobCardPdf(int id)
        {
            return BuildPdfResponse(id, PdfDocumentType.JobCard);
        }

        /// <summary>
        /// The bill and invoice downloads both produce the invoice PDF; they differ only in route.
        /// </summary>
        [HttpGet]
        [Route("api/JobCard/{id}/DownloadBillPdf")]
        public HttpResponseMessage DownloadBillPdf(int id)
        {
            return BuildPdfResponse(id, PdfDocumentType.Invoice);
        }

        [HttpGet]
        [Route("api/JobCard/{id}/DownloadInvoicePdf")]
        public HttpResponseMessage DownloadInvoicePdf(int id)
        {
            return BuildPdfResponse(id, PdfDocumentType.Invoice);
        }

        /// <summary>
        /// Builds the PDF download for one job card, and a card that does not exist returns 404
        /// with an ApiResponse body. There is no try/catch here, so an exception from the lookups
        /// or the builders propagates out of the action.
        /// </summary>
        private HttpResponseMessage BuildPdfResponse(int id, PdfDocumentType documentType)
        {
            var jobCard = _jobCardService.GetById(id);
            if (jobCard == null)
            {
                return Request.CreateResponse(
                    HttpStatusCode.NotFound,
                    ApiResponse.Fail("Job card not found."));
            }

            // The first shop row with RowStatus 1 supplies the header details; when there is none,
            // an empty ShopDetails is passed so the builders still receive a non-null shop.
            var shop = _context.ShopDetails.FirstOrDefault(x => x.RowStatus == 1) ?? new ShopDetails();

            // The customer is matched on the name and mobile number stored on the job card, not by
            // id. The first active match supplies NextServiceDate, and when nothing matches,
            // FirstOrDefault yields the default value of that property's type.
            var nextServiceDate = _context.Customers
                .Where(x => x.RowStatus == 1
                    && x.CustomerName == jobCard.CustomerName
                    && x.MobileNumber == jobCard.MobileNumber)
                .Select(x => x.NextServiceDate)
                .FirstOrDefault();

            // documentType picks the builder: Invoice uses BuildInvoice, and every other value
            // uses BuildJobCard.
            var pdfBytes = documentType == PdfDocumentType.Invoice
                ? SimplePdfBuilder.BuildInvoice(jobCard, shop, nextServiceDate)
                : SimplePdfBuilder.BuildJobCard(jobCard, shop, nextServiceDate);

            var response = new HttpResponseMessage(HttpStatusCode.OK);
            response.Content = new ByteArrayContent(pdfBytes);
            response.Content.Headers.ContentType = new MediaTypeHeaderValue("application/pdf");
            // The attachment disposition makes the file a download, named from the document type
            // and id; for example, id 42 as an invoice gives Invoice_42.pdf.
            response.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
            {
                FileName = (documentType == PdfDocumentType.Invoice ? "Invoice_" : "JobCard_") + id + ".pdf"
            };

            return response;
        }

        /// <summary>
        /// The repositories and services all use this one context, so disposing it here ends their
        /// use of it as well.
        /// </summary>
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
