/*
 * Serves customer list, lookup, create, update, delete and search over HTTP under api/customer.
 * Each controller instance builds its own ApplicationDbContext, hands it to a CustomerRepository
 * wrapped by a CustomerService, and disposes it with the controller. Most actions delegate to the
 * service, which reports rule failures through a false return and an out message that becomes a
 * 400. The next-service-date action skips the service and writes through the same context
 * directly. Every action turns any exception into a 500 carrying an ApiResponse failure.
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
    [RoutePrefix("api/customer")]
    public class CustomerController : ApiController
    {
        /// <summary>
        /// Owned by this controller: created in the constructor, shared with the repository,
        /// written to directly by UpdateNextServiceDate, and disposed in Dispose.
        /// </summary>
        private readonly ApplicationDbContext _context;
        private readonly ICustomerService _customerService;

        /// <summary>
        /// Dependencies are built by hand, so each controller instance (one per request in Web API)
        /// gets a fresh context and service.
        /// </summary>
        public CustomerController()
        {
            _context = new ApplicationDbContext();

            ICustomerRepository customerRepository =
                new CustomerRepository(_context);

            _customerService = new CustomerService(customerRepository);
        }

        [HttpGet]
        [Route("")]
        public IHttpActionResult Get()
        {
            try
            {
                return Ok(_customerService.GetAll());
            }
            catch (Exception)
            {
                return Content(HttpStatusCode.InternalServerError,
                    ApiResponse.Fail("Unable to load customers."));
            }
        }

        [HttpGet]
        [Route("{id:int}")]
        public IHttpActionResult Get(int id)
        {
            try
            {
                // The {id:int} route constraint still admits zero and negative numbers, so they
                // are rejected here before any lookup.
                if (id <= 0)
                {
                    return Content(HttpStatusCode.BadRequest,
                        ApiResponse.Fail("Invalid customer id."));
                }

                var customer = _customerService.GetById(id);

                if (customer == null)
                {
                    return Content(HttpStatusCode.NotFound,
                        ApiResponse.Fail("Customer not found."));
                }

                return Ok(customer);
            }
            catch (Exception)
            {
                return Content(HttpStatusCode.InternalServerError,
                    ApiResponse.Fail("Unable to load customer."));
            }
        }

        [HttpPost]
        [Route("")]
        public IHttpActionResult Post([FromBody] Customer model)
        {
            try
            {
                if (model == null)
                {
                    return Content(HttpStatusCode.BadRequest,
                        ApiResponse.Fail("Invalid customer data."));
                }

                // Any key sent by the client is discarded so the service sees a new record. The
                // Location header below reads model.CustomerId after Save, so it carries the new
                // key only if Save writes it back onto the model.
                model.CustomerId = 0;

                string message;
                if (!_customerService.Save(model, out message))
                {
                    return Content(HttpStatusCode.BadRequest,
                        ApiResponse.Fail(message));
                }

                // Example: a POST to .../api/customer/ that yields key 42 has its trailing slash
                // trimmed, giving .../api/customer/42.
                Uri location = new Uri(
                    Request.RequestUri.ToString().TrimEnd('/') + "/" + model.CustomerId);

                return Created(location, model);
            }
            catch (Exception)
            {
                return Content(HttpStatusCode.InternalServerError,
                    ApiResponse.Fail("Unable to create customer."));
            }
        }

        [HttpPut]
        [Route("{id:int}")]
        public IHttpActionResult Put(int id, [FromBody] Customer model)
        {
            try
            {
                if (id <= 0)
                {
                    return Content(HttpStatusCode.BadRequest,
                        ApiResponse.Fail("Invalid customer id."));
                }

                if (model == null)
                {
                    return Content(HttpStatusCode.BadRequest,
                        ApiResponse.Fail("Invalid customer data."));
                }

                // Loaded first so an unknown id gives 404 and so the stored audit values can be
                // carried over.
                Customer existingCustomer = _customerService.GetById(id);
                if (existingCustomer == null)
                {
                    return Content(HttpStatusCode.NotFound,
                        ApiResponse.Fail("Customer not found."));
                }

                // The route id overrides any id in the body, and InsertedDate and RowStatus come
                // from the stored row, so a client cannot change them through this action.
                model.CustomerId = id;
                model.InsertedDate = existingCustomer.InsertedDate;
                model.RowStatus = existingCustomer.RowStatus;

                string message;
                if (!_customerService.Save(model, out message))
                {
                    return Content(HttpStatusCode.BadRequest,
                        ApiResponse.Fail(message));
                }

                // On success the service's own message is the response text.
                return Ok(ApiResponse.SuccessResponse(message));
            }
            catch (Exception)
            {
                return Content(HttpStatusCode.InternalServerError,
                    ApiResponse.Fail("Unable to update customer."));
            }
        }

        [HttpPut]
        [Route("{id:int}/NextServiceDate")]
        public IHttpActionResult UpdateNextServiceDate(int id, [FromBody] Customer model)
        {
            try
            {
                if (id <= 0)
                {
                    return Content(HttpStatusCode.BadRequest,
                        ApiResponse.Fail("Invalid customer id."));
                }

                Customer existingCustomer = _customerService.GetById(id);
                if (existingCustomer == null)
                {
                    return Content(HttpStatusCode.NotFound,
                        ApiResponse.Fail("Customer not found."));
                }

                // A missing body clears the date instead of leaving it unchanged; only
                // NextServiceDate and UpdatedDate are altered on the loaded entity.
                existingCustomer.NextServiceDate = model != null
                    ? model.NextServiceDate
                    : null;

                existingCustomer.UpdatedDate = DateTime.Now;

                // Marking the entity Modified makes SaveChanges write every mapped column of the
                // row, not only the two changed here.
                _context.Entry(existingCustomer).State =
                    System.Data.Entity.EntityState.Modified;

                _context.SaveChanges();

                return Ok(ApiResponse.SuccessResponse(
                    "Next Service Date updated successfully.",
                    existingCustomer));
            }
            catch (Exception)
            {
                return Content(HttpStatusCode.InternalServerError,
                    ApiResponse.Fail("Unable to update next service date."));
            }
        }

        [HttpDelete]
        [Route("{id:int}")]
        public IHttpActionResult Delete(int id)
        {
            try
            {
                if (id <= 0)
                {
                    return Content(HttpStatusCode.BadRequest,
                        ApiResponse.Fail("Invalid customer id."));
                }

                // Checked here so a missing customer yields 404 rather than whatever the service's
                // Delete would report as a 400.
                Customer customer = _customerService.GetById(id);
                if (customer == null)
                {
                    return Content(HttpStatusCode.NotFound,
                        ApiResponse.Fail("Customer not found."));
                }

                string message;
                if (!_customerService.Delete(id, out message))
                {
                    return Content(HttpStatusCode.BadRequest,
                        ApiResponse.Fail(message));
                }

                return Ok(ApiResponse.SuccessResponse(message));
            }
            catch (Exception)
            {
                return Content(HttpStatusCode.InternalServerError,
                    ApiResponse.Fail("Unable to delete customer."));
            }
        }

        [HttpGet]
        [Route("Search")]
        public IHttpActionResult Search(string term = "")
        {
            try
            {
                // term is an empty string when the query string omits it; the fixed 10 is passed
                // to the service together with it.
                return Ok(_customerService.Search(term, 10));
            }
            catch (Exception)
            {
                return Content(HttpStatusCode.InternalServerError,
                    ApiResponse.Fail("Unable to search customers."));
            }
        }

        protected override void Dispose(bool disposing)
        {
            // disposing is true only on an explicit Dispose call; the repository and service share
            // this context, so they must not be used after it.
            if (disposing && _context != null)
            {
                _context.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
