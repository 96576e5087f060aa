/*
 * Tests the service type endpoints through the inherited Call and Get helpers: add, list, get,
 * rename and delete. Add posts a name and returns the id that later calls address. The assertions
 * expect each test to start with no service types.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace Vech_API.Tests
{
    public class ServiceTypeTests : ApiTestBase
    {
        /// <summary>
        /// Adding a service type is answered with Created, and the id sits at the top level as
        /// serviceId rather than under data.
        /// </summary>
        private async Task<int> Add(string name)
        {
            var added = await Call(HttpMethod.Post, "api/Service", new { ServiceTypeName = name }, HttpStatusCode.Created);
            return (int)added["serviceId"];
        }

        [Fact]
        public async Task AddedServiceTypeIsListedAndFound()
        {
            int id = await Add(" General service ");
            await Add("Free service");

            var list = await Get("api/Service");
            // Names are trimmed on save and listed alphabetically, not in the order they were
            // added.
            Assert.Equal(new[] { "Free service", "General service" }, list.Select(x => (string)x["serviceTypeName"]));
            Assert.Equal("General service", (string)(await Get("api/Service/" + id))["serviceTypeName"]);
            await Get("api/Service/99", HttpStatusCode.NotFound);
        }

        [Fact]
        public async Task AddRefusesBlankNameAndDuplicates()
        {
            var blank = await Call(HttpMethod.Post, "api/Service", new { ServiceTypeName = "  " }, HttpStatusCode.BadRequest);
            Assert.Equal("Service type name is required.", (string)blank["message"]);

            await Add("General service");
            // The duplicate check ignores case, and the refused post adds no row.
            var duplicate = await Call(HttpMethod.Post, "api/Service", new { ServiceTypeName = "general SERVICE" }, HttpStatusCode.BadRequest);
            Assert.Equal("Service Type already exists.", (string)duplicate["message"]);
            Assert.Equal(1L, Count("ServiceTypes"));
        }

        [Fact]
        public async Task EditRenamesTheServiceType()
        {
            int id = await Add("General service");
            int other = await Add("Free service");

            var updated = await Call(HttpMethod.Put, "api/Service/" + id, new { ServiceTypeName = "Paid service" }, HttpStatusCode.OK);
            Assert.Equal("Service Type updated successfully.", (string)updated["message"]);
            Assert.Equal("Paid service", (string)(await Get("api/Service/" + id))["serviceTypeName"]);

            // Renaming to another type's name in any case is refused like a duplicate add. A blank
            // name is refused too, and an unknown id gives NotFound.
            await Call(HttpMethod.Put, "api/Service/" + other, new { ServiceTypeName = "PAID service" }, HttpStatusCode.BadRequest);
            await Call(HttpMethod.Put, "api/Service/" + id, new { ServiceTypeName = "" }, HttpStatusCode.BadRequest);
            await Call(HttpMethod.Put, "api/Service/99", new { ServiceTypeName = "X" }, HttpStatusCode.NotFound);
        }

        [Fact]
        public async Task DeletedServiceTypeIsGone()
        {
            int id = await Add("General service");

            var deleted = await Call(HttpMethod.Delete, "api/Service/" + id, null, HttpStatusCode.OK);
            Assert.Equal("Service Type deleted successfully.", (string)deleted["message"]);
            await Get("api/Service/" + id, HttpStatusCode.NotFound);
            Assert.Empty(await Get("api/Service"));
            // Deleting the same id a second time is answered with NotFound.
            await Call(HttpMethod.Delete, "api/Service/" + id, null, HttpStatusCode.NotFound);
        }
    }
}
