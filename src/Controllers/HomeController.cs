/*
 * Handles shop login at api/home/login. The constructor builds one context and hands it to a
 * shop-details repository and service, so the service queries through the context this controller
 * disposes. Login normalizes the credentials, leaves the match decision to the service, and
 * returns selected shop fields on success.
 */
using System;
using System.Web.Http;
using Vech_API.Data;
using Vech_API.Models;
using Vech_API.Repositories;
using Vech_API.Services;

namespace Vech_API.Controllers
{
    [RoutePrefix("api/home")]
    public class HomeController : ApiController
    {
        private readonly ApplicationDbContext _context;
        private readonly IShopDetailsService _shopDetailsService;

        public HomeController()
        {
            _context = new ApplicationDbContext();
            var shopDetailsRepository = new ShopDetailsRepository(_context);
            _shopDetailsService = new ShopDetailsService(shopDetailsRepository);
        }

        /// <summary>
        /// Both values are trimmed before they are checked, so input made only of spaces is
        /// reported as missing with 400. Matching is left entirely to ValidateLogin; a null result
        /// becomes 401, and any exception becomes 500.
        /// </summary>
        [HttpPost]
        [Route("login")]
        public IHttpActionResult Login([FromBody] LoginRequest request)
        {
            try
            {
                if (request == null)
                {
                    return Content(System.Net.HttpStatusCode.BadRequest, ApiResponse.Fail("Invalid login request."));
                }

                request.LoginId = (request.LoginId ?? string.Empty).Trim();
                request.Password = (request.Password ?? string.Empty).Trim();

                if (string.IsNullOrWhiteSpace(request.LoginId))
                {
                    return Content(System.Net.HttpStatusCode.BadRequest, ApiResponse.Fail("LoginId is required."));
                }

                if (string.IsNullOrWhiteSpace(request.Password))
                {
                    return Content(System.Net.HttpStatusCode.BadRequest, ApiResponse.Fail("Password is required."));
                }

                var shop = _shopDetailsService.ValidateLogin(request.LoginId, request.Password);
                if (shop == null)
                {
                    return Content(System.Net.HttpStatusCode.Unauthorized, ApiResponse.Fail("Invalid login credentials."));
                }

                // Only these listed shop properties are sent back to the client; the rest of the
                // shop record is not part of the response.
                var response = new
                {
                    shop.ShopId,
                    shop.ShopName,
                    shop.MobileNumber,
                    shop.Address,
                    shop.GSTNo,
                    shop.UPIId,
                    shop.LoginId
                };

                return Ok(ApiResponse.SuccessResponse("Login successful.", response));
            }
            catch (Exception)
            {
                return Content(System.Net.HttpStatusCode.InternalServerError, ApiResponse.Fail("Unable to process login."));
            }
        }

        /// <summary>
        /// The repository and service use this same context instance, so disposing it here also
        /// ends their use of it.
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
