/*
 * Reads, saves and updates the shop's details under api/shopdetails, using two services that share
 * one per-controller database context. One service handles the current shop record for GET and
 * POST, and the other handles the by-id update for PUT. A service failure returns its message as
 * 400, and an exception becomes a 500 with a fixed message that leaves out the exception.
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
    [RoutePrefix("api/shopdetails")]
    public class ShopDetailsController : ApiController
    {
        private readonly ApplicationDbContext _context;
        private readonly IShopDetailsService _shopDetailsService;
        private readonly IShopService _shopService;

        public ShopDetailsController()
        {
            _context = new ApplicationDbContext();
            IShopDetailsRepository shopDetailsRepository = new ShopDetailsRepository(_context);
            _shopDetailsService = new ShopDetailsService(shopDetailsRepository);
            IShopRepository shopRepository = new ShopRepository(_context);
            _shopService = new ShopService(shopRepository);
        }

        [HttpGet]
        [Route("")]
        public IHttpActionResult Get()
        {
            try
            {
                // GetShopDetails takes no id, so this endpoint returns one shop record, or 404
                // when the service returns null.
                var shop = _shopService.GetShopDetails();
                if (shop == null)
                {
                    return Content(HttpStatusCode.NotFound, ApiResponse.Fail("Shop details not found."));
                }

                return Ok(shop);
            }
            catch (Exception)
            {
                return Content(HttpStatusCode.InternalServerError, ApiResponse.Fail("Unable to load shop details."));
            }
        }

        [HttpPost]
        [Route("")]
        public IHttpActionResult Post([FromBody] ShopDetails model)
        {
            try
            {
                string message;
                // Post does no checks of its own, not even for a null body; every rule and the
                // resulting message come from SaveShopDetails.
                if (!_shopService.SaveShopDetails(model, out message))
                {
                    return Content(HttpStatusCode.BadRequest, ApiResponse.Fail(message));
                }

                return Ok(ApiResponse.SuccessResponse(message));
            }
            catch (Exception)
            {
                return Content(HttpStatusCode.InternalServerError, ApiResponse.Fail("Unable to save shop details."));
            }
        }

        [HttpPut]
        [Route("{shopId:int}")]
        public IHttpActionResult Put(int shopId, [FromBody] ShopDetails model)
        {
            try
            {
                // A shop id of zero or below is turned away before the body or the database is
                // looked at.
                if (shopId <= 0)
                {
                    return Content(HttpStatusCode.BadRequest, ApiResponse.Fail("Invalid shop id."));
                }

                if (model == null)
                {
                    return Content(HttpStatusCode.BadRequest, ApiResponse.Fail("Invalid shop details."));
                }

                // The stored row is needed both for the 404 and to carry over fields the body is
                // not allowed to set.
                var existingShop = _shopDetailsService.GetById(shopId);
                if (existingShop == null)
                {
                    return Content(HttpStatusCode.NotFound, ApiResponse.Fail("Shop details not found."));
                }

                // Id, InsertedDate and RowStatus are overwritten from the route and the stored
                // row, so whatever the body sends for them is ignored.
                model.ShopId = shopId;
                model.InsertedDate = existingShop.InsertedDate;
                model.RowStatus = existingShop.RowStatus;

                string message;
                if (!_shopDetailsService.Update(shopId, model, out message))
                {
                    return Content(HttpStatusCode.BadRequest, ApiResponse.Fail(message));
                }

                return Ok(ApiResponse.SuccessResponse(message));
            }
            catch (Exception)
            {
                return Content(HttpStatusCode.InternalServerError, ApiResponse.Fail("Unable to update shop details."));
            }
        }

        /// <summary>
        /// Releases the shared context, which both repositories were built on.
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
