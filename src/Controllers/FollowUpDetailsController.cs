/*
 * Exposes REST endpoints under api/followupdetails that read, create, update and soft-delete
 * follow-up records belonging to customers. All actions share one ApplicationDbContext, created in
 * the constructor and released in Dispose, and every read only sees rows whose IsActive flag is
 * true. Create and update both run the shared Validate check and confirm the customer exists with
 * RowStatus 1. Inside one database transaction they then save the follow-up and copy its
 * NextServiceDate onto that customer, so the two rows change together. Any exception becomes a 500
 * response carrying an ApiResponse failure message rather than exception details.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Web.Http;
using Vech_API.Data;
using Vech_API.Models;

namespace Vech_API.Controllers
{
    [RoutePrefix("api/followupdetails")]
    public class FollowUpDetailsController : ApiController
    {
        /// <summary>
        /// Context owned by this controller instance; the change tracking it holds is shared by the
        /// queries and saves inside each action.
        /// </summary>
        private readonly ApplicationDbContext _context;

        public FollowUpDetailsController()
        {
            _context = new ApplicationDbContext();
        }

        /// <summary>
        /// Returns every active follow-up, newest CreatedDate first, so soft-deleted rows never
        /// appear. The query executes at ToList inside the try, so a database failure becomes a 500
        /// instead of escaping during serialization.
        /// </summary>
        [HttpGet]
        [Route("")]
        public IHttpActionResult Get()
        {
            try
            {
                var details = _context.FollowUpDetails
                    .Where(x => x.IsActive)
                    .OrderByDescending(x => x.CreatedDate)
                    .ToList();

                return Ok(details);
            }
            catch (Exception)
            {
                return Content(System.Net.HttpStatusCode.InternalServerError, ApiResponse.Fail("Unable to load follow-up details."));
            }
        }

        /// <summary>
        /// Lists active follow-ups for one customer. The route constraint only guarantees an
        /// integer, so the explicit check rejects 0 and negatives with 400 before any query runs.
        /// Ties on CreatedDate fall back to the higher FollowUpDetailId, which keeps two records
        /// saved at the same instant in a stable newest-first order.
        /// </summary>
        [HttpGet]
        [Route("customer/{customerId:int}")]
        public IHttpActionResult GetByCustomer(int customerId)
        {
            try
            {
                if (customerId <= 0)
                {
                    return Content(System.Net.HttpStatusCode.BadRequest, ApiResponse.Fail("Invalid customer selected."));
                }

                var details = _context.FollowUpDetails
                    .Where(x => x.IsActive && x.CustomerId == customerId)
                    .OrderByDescending(x => x.CreatedDate)
                    .ThenByDescending(x => x.FollowUpDetailId)
                    .ToList();

                return Ok(details);
            }
            catch (Exception)
            {
                return Content(System.Net.HttpStatusCode.InternalServerError, ApiResponse.Fail("Unable to load follow-up details."));
            }
        }

        /// <summary>
        /// Looks up one follow-up by id. A missing row and a soft-deleted row both answer 404, so
        /// deleted records cannot be read back here. A zero or negative id is not rejected early
        /// and simply finds nothing.
        /// </summary>
        [HttpGet]
        [Route("{id:int}")]
        public IHttpActionResult Get(int id)
        {
            try
            {
                var detail = _context.FollowUpDetails.FirstOrDefault(x => x.FollowUpDetailId == id && x.IsActive);
                if (detail == null)
                {
                    return Content(System.Net.HttpStatusCode.NotFound, ApiResponse.Fail("Follow-up detail not found."));
                }

                return Ok(detail);
            }
            catch (Exception)
            {
                return Content(System.Net.HttpStatusCode.InternalServerError, ApiResponse.Fail("Unable to load follow-up detail."));
            }
        }

        /// <summary>
        /// Creates a follow-up and moves the owning customer's next service date to match it, both
        /// in one transaction.
        /// </summary>
        [HttpPost]
        [Route("")]
        public IHttpActionResult Post([FromBody] FollowUpDetails model)
        {
            try
            {
                string validationMessage;
                // requireComment is true, so an empty or whitespace-only FollowUpComments is
                // rejected here; this check is also what keeps the later Trim on the comment from
                // meeting null.
                if (!Validate(model, true, out validationMessage))
                {
                    return Content(System.Net.HttpStatusCode.BadRequest, ApiResponse.Fail(validationMessage));
                }

                // Only customers with RowStatus 1 are accepted; a customer with any other status
                // gets the same 400 as an unknown id.
                var customer = _context.Customers.FirstOrDefault(x => x.CustomerId == model.CustomerId && x.RowStatus == 1);
                if (customer == null)
                {
                    return Content(System.Net.HttpStatusCode.BadRequest, ApiResponse.Fail("Invalid customer selected."));
                }

                using (var transaction = _context.Database.BeginTransaction())
                {
                    // Clears any client-supplied key before the entity is added as a new row.
                    model.FollowUpDetailId = 0;
                    // A blank name or mobile number falls back to the customer's stored value, and
                    // a supplied one is trimmed. For example, a MobileNumber of "  " is replaced
                    // by the customer's number, while " 98 " becomes "98".
                    model.CustomerName = string.IsNullOrWhiteSpace(model.CustomerName) ? customer.CustomerName : model.CustomerName.Trim();
                    model.MobileNumber = string.IsNullOrWhiteSpace(model.MobileNumber) ? customer.MobileNumber : model.MobileNumber.Trim();
                    model.FollowUpComments = model.FollowUpComments.Trim();
                    // Server values override whatever the client posted. UpdatedDate is cleared
                    // because the record has never been edited, and IsActive is set so the GET
                    // actions can see the new row.
                    model.CreatedDate = DateTime.Now;
                    model.UpdatedDate = null;
                    model.IsActive = true;

                    _context.FollowUpDetails.Add(model);

                    // The customer's NextServiceDate is overwritten with this follow-up's value,
                    // so the most recently saved follow-up decides the customer's date.
                    customer.NextServiceDate = model.NextServiceDate;
                    customer.UpdatedDate = DateTime.Now;
                    // Setting the state to Modified makes SaveChanges write all of the customer's
                    // columns, not only the two changed here.
                    _context.Entry(customer).State = EntityState.Modified;

                    // One SaveChanges writes both the insert and the customer update. If it
                    // throws, Commit is skipped, disposing the transaction rolls both back, and
                    // the catch returns 500.
                    _context.SaveChanges();
                    transaction.Commit();
                }

                return Ok(ApiResponse.SuccessResponse("Follow-up detail saved successfully.", model));
            }
            catch (Exception)
            {
                return Content(System.Net.HttpStatusCode.InternalServerError, ApiResponse.Fail("Unable to save follow-up detail."));
            }
        }

        /// <summary>
        /// Rewrites an active follow-up from the request body and, like Post, pushes its
        /// NextServiceDate to the customer in the same transaction. The route id selects the row,
        /// and any FollowUpDetailId in the body is ignored. Checks run in the order id, body,
        /// existence, customer, so an invalid body sent for a missing id returns 400 rather than
        /// 404.
        /// </summary>
        [HttpPut]
        [Route("{id:int}")]
        public IHttpActionResult Put(int id, [FromBody] FollowUpDetails model)
        {
            try
            {
                if (id <= 0)
                {
                    return Content(System.Net.HttpStatusCode.BadRequest, ApiResponse.Fail("Invalid follow-up detail selected."));
                }

                string validationMessage;
                if (!Validate(model, true, out validationMessage))
                {
                    return Content(System.Net.HttpStatusCode.BadRequest, ApiResponse.Fail(validationMessage));
                }

                var followUp = _context.FollowUpDetails.FirstOrDefault(x => x.FollowUpDetailId == id && x.IsActive);
                if (followUp == null)
                {
                    return Content(System.Net.HttpStatusCode.NotFound, ApiResponse.Fail("Follow-up detail not found."));
                }

                // The customer comes from the body, so an update can move the follow-up to a
                // different active customer; that customer's date is then the one updated.
                var customer = _context.Customers.FirstOrDefault(x => x.CustomerId == model.CustomerId && x.RowStatus == 1);
                if (customer == null)
                {
                    return Content(System.Net.HttpStatusCode.BadRequest, ApiResponse.Fail("Invalid customer selected."));
                }

                using (var transaction = _context.Database.BeginTransaction())
                {
                    followUp.CustomerId = model.CustomerId;
                    followUp.JobCardId = model.JobCardId;
                    followUp.CustomerName = string.IsNullOrWhiteSpace(model.CustomerName) ? customer.CustomerName : model.CustomerName.Trim();
                    followUp.MobileNumber = string.IsNullOrWhiteSpace(model.MobileNumber) ? customer.MobileNumber : model.MobileNumber.Trim();
                    // A null vehicle field is stored as empty text instead of null, and a present
                    // one is trimmed.
                    followUp.VehicleNumber = (model.VehicleNumber ?? string.Empty).Trim();
                    followUp.VehicleName = (model.VehicleName ?? string.Empty).Trim();
                    followUp.VehicleModel = (model.VehicleModel ?? string.Empty).Trim();
                    followUp.FollowUpComments = model.FollowUpComments.Trim();
                    followUp.NextServiceDate = model.NextServiceDate;
                    // CreatedDate and IsActive keep their loaded values, so an edit preserves the
                    // original creation time.
                    followUp.UpdatedDate = DateTime.Now;
                    _context.Entry(followUp).State = EntityState.Modified;

                    customer.NextServiceDate = model.NextServiceDate;
                    customer.UpdatedDate = DateTime.Now;
                    _context.Entry(customer).State = EntityState.Modified;

                    _context.SaveChanges();
                    transaction.Commit();
                }

                return Ok(ApiResponse.SuccessResponse("Follow-up detail updated successfully.", followUp));
            }
            catch (Exception)
            {
                return Content(System.Net.HttpStatusCode.InternalServerError, ApiResponse.Fail("Unable to update follow-up detail."));
            }
        }

        /// <summary>
        /// Soft-deletes the record by clearing IsActive and stamping UpdatedDate. The row stays in
        /// the table, but every read here filters it out, and deleting the same id a second time
        /// returns 404. Unlike Post and Put, no explicit transaction is opened; the single
        /// SaveChanges covers the one row.
        /// </summary>
        [HttpDelete]
        [Route("{id:int}")]
        public IHttpActionResult Delete(int id)
        {
            try
            {
                var followUp = _context.FollowUpDetails.FirstOrDefault(x => x.FollowUpDetailId == id && x.IsActive);
                if (followUp == null)
                {
                    return Content(System.Net.HttpStatusCode.NotFound, ApiResponse.Fail("Follow-up detail not found."));
                }

                followUp.IsActive = false;
                followUp.UpdatedDate = DateTime.Now;
                _context.Entry(followUp).State = EntityState.Modified;
                _context.SaveChanges();

                return Ok(ApiResponse.SuccessResponse("Follow-up detail deleted successfully."));
            }
            catch (Exception)
            {
                return Content(System.Net.HttpStatusCode.InternalServerError, ApiResponse.Fail("Unable to delete follow-up detail."));
            }
        }

        /// <summary>
        /// Returns false with a user-facing message at the first rule that fails: a null body, then
        /// a CustomerId that is not positive, then a blank comment when requireComment is true. On
        /// success message is set to empty text, so the out parameter is assigned on every path.
        /// Both callers here pass true.
        /// </summary>
        private static bool Validate(FollowUpDetails model, bool requireComment, out string message)
        {
            if (model == null)
            {
                message = "Invalid follow-up detail.";
                return false;
            }

            if (model.CustomerId <= 0)
            {
                message = "Invalid customer selected.";
                return false;
            }

            if (requireComment && string.IsNullOrWhiteSpace(model.FollowUpComments))
            {
                message = "Follow-Up Comment is required.";
                return false;
            }

            message = string.Empty;
            return true;
        }

        /// <summary>
        /// Releases the owned context when the controller is disposed; the disposing check skips
        /// this on the finalizer path.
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
