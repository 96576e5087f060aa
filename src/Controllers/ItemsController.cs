/*
 * Provides create, read, update, delete and search endpoints for items under api/items. Each
 * controller instance creates one context and wires it through ItemRepository into ItemService,
 * which performs validation and persistence and reports outcomes through an out message. The
 * controller itself only screens ids and null bodies, maps service results to 400, 404, 201 or
 * 200, and turns any exception into a 500 with a fixed message.
 */
using System;
using System.Web.Http;
using Vech_API.Data;
using Vech_API.Models;
using Vech_API.Repositories;
using Vech_API.Services;

namespace Vech_API.Controllers
{
    [RoutePrefix("api/items")]
    public class ItemsController : ApiController
    {
        private readonly ApplicationDbContext _context;
        private readonly IItemService _itemService;

        public ItemsController()
        {
            _context = new ApplicationDbContext();
            var itemRepository = new ItemRepository(_context);
            _itemService = new ItemService(itemRepository);
        }

        /// <summary>
        /// Returns whatever ItemService.GetAll yields as a plain 200 body, without an ApiResponse
        /// envelope.
        /// </summary>
        [HttpGet]
        [Route("")]
        public IHttpActionResult Get()
        {
            try
            {
                return Ok(_itemService.GetAll());
            }
            catch (Exception)
            {
                return Content(System.Net.HttpStatusCode.InternalServerError, ApiResponse.Fail("Unable to load items."));
            }
        }

        /// <summary>
        /// Ids of 0 or below get a 400 before the service is called; otherwise a null from GetById
        /// becomes 404.
        /// </summary>
        [HttpGet]
        [Route("{id:int}")]
        public IHttpActionResult Get(int id)
        {
            try
            {
                if (id <= 0)
                {
                    return Content(System.Net.HttpStatusCode.BadRequest, ApiResponse.Fail("Invalid item id."));
                }

                var item = _itemService.GetById(id);
                if (item == null)
                {
                    return Content(System.Net.HttpStatusCode.NotFound, ApiResponse.Fail("Item not found."));
                }

                return Ok(item);
            }
            catch (Exception)
            {
                return Content(System.Net.HttpStatusCode.InternalServerError, ApiResponse.Fail("Unable to load item."));
            }
        }

        [HttpPost]
        [Route("")]
        public IHttpActionResult Post([FromBody] Item model)
        {
            try
            {
                if (model == null)
                {
                    return Content(System.Net.HttpStatusCode.BadRequest, ApiResponse.Fail("Invalid item data."));
                }

                // Clears any client-supplied id before saving; the model's ItemId as it stands
                // after Save is what builds the Location URI.
                model.ItemId = 0;

                string resultMessage;
                if (!_itemService.Save(model, out resultMessage))
                {
                    return Content(System.Net.HttpStatusCode.BadRequest, ApiResponse.Fail(resultMessage));
                }

                // Location is the request URL with any trailing slash removed, plus the id. For
                // example, a request to api/items/ that ends with ItemId 7 gives api/items/7. The
                // item itself is the 201 body.
                var createdUri = new Uri(Request.RequestUri.ToString().TrimEnd('/') + "/" + model.ItemId);
                return Created(createdUri, model);
            }
            catch (Exception)
            {
                return Content(System.Net.HttpStatusCode.InternalServerError, ApiResponse.Fail("Unable to create item."));
            }
        }

        [HttpPut]
        [Route("{id:int}")]
        public IHttpActionResult Put(int id, [FromBody] Item model)
        {
            try
            {
                if (id <= 0)
                {
                    return Content(System.Net.HttpStatusCode.BadRequest, ApiResponse.Fail("Invalid item id."));
                }

                if (model == null)
                {
                    return Content(System.Net.HttpStatusCode.BadRequest, ApiResponse.Fail("Invalid item data."));
                }

                // The stored row is fetched to confirm it exists and to carry its InsertedDate and
                // RowStatus into the model, so values for those fields in the body are discarded.
                var existing = _itemService.GetById(id);
                if (existing == null)
                {
                    return Content(System.Net.HttpStatusCode.NotFound, ApiResponse.Fail("Item not found."));
                }

                // The route id overrides any ItemId in the body.
                model.ItemId = id;
                model.InsertedDate = existing.InsertedDate;
                model.RowStatus = existing.RowStatus;

                string resultMessage;
                if (!_itemService.Save(model, out resultMessage))
                {
                    return Content(System.Net.HttpStatusCode.BadRequest, ApiResponse.Fail(resultMessage));
                }

                // On success only the service's message is returned, not the updated item.
                return Ok(ApiResponse.SuccessResponse(resultMessage));
            }
            catch (Exception)
            {
                return Content(System.Net.HttpStatusCode.InternalServerError, ApiResponse.Fail("Unable to update item."));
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
                    return Content(System.Net.HttpStatusCode.BadRequest, ApiResponse.Fail("Invalid item id."));
                }

                // Existence is checked first so an unknown id answers 404; a false result from the
                // service's Delete is reported as 400 with the service's message.
                var existing = _itemService.GetById(id);
                if (existing == null)
                {
                    return Content(System.Net.HttpStatusCode.NotFound, ApiResponse.Fail("Item not found."));
                }

                string resultMessage;
                if (!_itemService.Delete(id, out resultMessage))
                {
                    return Content(System.Net.HttpStatusCode.BadRequest, ApiResponse.Fail(resultMessage));
                }

                return Ok(ApiResponse.SuccessResponse(resultMessage));
            }
            catch (Exception)
            {
                return Content(System.Net.HttpStatusCode.InternalServerError, ApiResponse.Fail("Unable to delete item."));
            }
        }

        /// <summary>
        /// The literal Search segment cannot collide with the {id:int} routes because of their
        /// integer constraint. The term, or empty text when none is given, is passed to
        /// ItemService.Search with a limit of 10.
        /// </summary>
        [HttpGet]
        [Route("Search")]
        public IHttpActionResult Search(string term = "")
        {
            try
            {
                return Ok(_itemService.Search(term, 10));
            }
            catch (Exception)
            {
                return Content(System.Net.HttpStatusCode.InternalServerError, ApiResponse.Fail("Unable to search items."));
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
