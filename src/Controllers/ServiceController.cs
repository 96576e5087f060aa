/*
 * Provides create, read, update and delete endpoints for service types under api/Service, and
 * leaves storage and business rules to a service built over one per-controller database context.
 * Each action checks its input first and then calls the service. A false result maps to 400 with
 * the service's message, a missing record to 404, and any exception to 500 with the exception's
 * message appended to the fixed text. Update and delete load the record before acting, so an
 * unknown id is reported as 404 rather than left to the service.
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
    [RoutePrefix("api/Service")]
    public class ServiceController : ApiController
    {
        private readonly ApplicationDbContext _context;
        private readonly IServiceTypeService _serviceTypeService;

        public ServiceController()
        {
            // The context is created per controller instance and owned by it; Dispose below
            // releases it.
            _context = new ApplicationDbContext();
            IServiceTypeRepository serviceTypeRepository = new ServiceTypeRepository(_context);
            _serviceTypeService = new ServiceTypeService(serviceTypeRepository);
        }

        /// <summary>
        /// GET: api/Service
        /// Returns all service types.
        /// </summary>
        [HttpGet]
        [Route("")]
        public IHttpActionResult Get()
        {
            try
            {
                var serviceTypes = _serviceTypeService.GetAll();
                return Ok(serviceTypes);
            }
            catch (Exception ex)
            {
                return Content(
                    HttpStatusCode.InternalServerError,
                    ApiResponse.Fail("Unable to load service types."+ex.Message));
            }
        }

        /// <summary>
        /// GET: api/Service/5
        /// Returns one service type by id.
        /// </summary>
        [HttpGet]
        [Route("{id:int}")]
        public IHttpActionResult Get(int id)
        {
            try
            {
                var serviceType = _serviceTypeService.GetById(id);
                // A null from GetById is the only not-found signal here. No range check is made on
                // the id, so 0 or a negative id also ends as 404 when the service returns null for
                // it.
                if (serviceType == null)
                {
                    return Content(HttpStatusCode.NotFound, ApiResponse.Fail("Service type not found."));
                }

                return Ok(serviceType);
            }
            catch (Exception ex)
            {
                return Content(
                    HttpStatusCode.InternalServerError,
                    ApiResponse.Fail("Unable to load service type." + ex.Message));
            }
        }

        /// <summary>
        /// POST: api/Service
        /// Creates a new service type.
        /// </summary>
        [HttpPost]
        [Route("")]
        public IHttpActionResult Post([FromBody] ServiceType model)
        {
            try
            {
                if (model == null)
                {
                    return Content(HttpStatusCode.BadRequest, ApiResponse.Fail("Invalid service type data."));
                }

                if (string.IsNullOrWhiteSpace(model.ServiceTypeName))
                {
                    return Content(HttpStatusCode.BadRequest, ApiResponse.Fail("Service type name is required."));
                }

                // A status of 0 is replaced with 1 before the create call; any other value the
                // client sends is kept as is.
                if (model.RowStatus == 0)
                {
                    model.RowStatus = 1;
                }

                ServiceType createdServiceType;
                string message;

                // Create reports failure through its return value and message rather than an
                // exception. On success, createdServiceType is the record echoed back, and its
                // ServiceId is used for the Location header.
                if (!_serviceTypeService.Create(model, out createdServiceType, out message))
                {
                    return Content(HttpStatusCode.BadRequest, ApiResponse.Fail(message));
                }

                // The Location is the request URL with any trailing slash removed, plus the new
                // id. A POST to .../api/Service/ that produces id 7 gives .../api/Service/7.
                var location = new Uri(Request.RequestUri.ToString().TrimEnd('/') + "/" + createdServiceType.ServiceId);
                return Created(location, createdServiceType);
            }
            catch (Exception ex)
            {
                return Content(
                    HttpStatusCode.InternalServerError,
                    ApiResponse.Fail("Unable to create service type." + ex.Message));
            }
        }

        /// <summary>
        /// PUT: api/Service/5
        /// Updates an existing service type.
        /// </summary>
        [HttpPut]
        [Route("{id:int}")]
        public IHttpActionResult Put(int id, [FromBody] ServiceType model)
        {
            try
            {
                if (id <= 0)
                {
                    return Content(HttpStatusCode.BadRequest, ApiResponse.Fail("Invalid service type id."));
                }

                if (model == null)
                {
                    return Content(HttpStatusCode.BadRequest, ApiResponse.Fail("Invalid service type data."));
                }

                if (string.IsNullOrWhiteSpace(model.ServiceTypeName))
                {
                    return Content(HttpStatusCode.BadRequest, ApiResponse.Fail("Service type name is required."));
                }

                // The stored record is read first, both to answer 404 for an unknown id and to
                // supply dates the body leaves out.
                var existingServiceType = _serviceTypeService.GetById(id);
                if (existingServiceType == null)
                {
                    return Content(HttpStatusCode.NotFound, ApiResponse.Fail("Service type not found."));
                }

                // The route id always overrides any ServiceId in the body, so the update cannot be
                // aimed at another record.
                model.ServiceId = id;

                // When the body's InsertedDate is null, Convert.ToString returns an empty string
                // and the stored value is used instead; UpdatedDate below follows the same rule.
                if (string.IsNullOrWhiteSpace(Convert.ToString(model.InsertedDate)))
                {
                    model.InsertedDate = existingServiceType.InsertedDate;
                }

                if (string.IsNullOrWhiteSpace(Convert.ToString(model.UpdatedDate)))
                {
                    model.UpdatedDate = existingServiceType.UpdatedDate;
                }

                string message;
                // On success, the service's message becomes the text of the 200 response, so
                // whatever Update puts there reaches the client.
                if (!_serviceTypeService.Update(id, model, out message))
                {
                    return Content(HttpStatusCode.BadRequest, ApiResponse.Fail(message));
                }

                return Ok(ApiResponse.SuccessResponse(message));
            }
            catch (Exception ex)
            {
                return Content(
                    HttpStatusCode.InternalServerError,
                    ApiResponse.Fail("Unable to update service type." + ex.Message));
            }
        }

        /// <summary>
        /// DELETE: api/Service/5
        /// Deletes a service type.
        /// </summary>
        [HttpDelete]
        [Route("{id:int}")]
        public IHttpActionResult Delete(int id)
        {
            try
            {
                if (id <= 0)
                {
                    return Content(HttpStatusCode.BadRequest, ApiResponse.Fail("Invalid service type id."));
                }

                // Checking existence here gives a 404 before Delete is called; a failure message
                // from Delete itself still maps to 400.
                var serviceType = _serviceTypeService.GetById(id);
                if (serviceType == null)
                {
                    return Content(HttpStatusCode.NotFound, ApiResponse.Fail("Service type not found."));
                }

                string message;
                if (!_serviceTypeService.Delete(id, out message))
                {
                    return Content(HttpStatusCode.BadRequest, ApiResponse.Fail(message));
                }

                return Ok(ApiResponse.SuccessResponse(message));
            }
            catch (Exception ex)
            {
                return Content(
                    HttpStatusCode.InternalServerError,
                    ApiResponse.Fail("Unable to delete service type." +ex.Message));
            }
        }

        /// <summary>
        /// Disposes the context only when disposing is true, then lets ApiController release its
        /// own resources.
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
