/*
 * Tests for the follow-up detail endpoints, each on a fresh database. Customers are made first
 * through api/customer, because every follow-up needs an existing customer id. The tests show that
 * adding or editing a follow-up also moves the customer's next service date. Text fields are
 * trimmed, blank comments and unknown customers are refused, and lookups by id or by customer
 * return 404 or 400 as shown.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Vech_API.Tests
{
    public class FollowUpDetailsTests : ApiTestBase
    {
        /// <summary>
        /// Every customer here shares one mobile; the differing names keep them from being
        /// duplicates.
        /// </summary>
        private async Task<int> AddCustomer(string name)
        {
            var added = await Call(HttpMethod.Post, "api/customer", new { CustomerName = name, MobileNumber = "9876543210" }, HttpStatusCode.Created);
            return (int)added["customerId"];
        }

        /// <summary>
        /// Adding a follow-up answers 200 OK, not 201, and wraps the saved record in "data".
        /// </summary>
        private async Task<JToken> AddFollowUp(int customerId, string comment, DateTime nextService)
        {
            var saved = await Call(HttpMethod.Post, "api/followupdetails", new { CustomerId = customerId, FollowUpComments = comment, NextServiceDate = nextService }, HttpStatusCode.OK);
            return saved["data"];
        }

        [Fact]
        public async Task AddSetsTheCustomersNextServiceDate()
        {
            int customerId = await AddCustomer("Ravi");

            // The saved record comes back with its comment trimmed and the customer's name joined
            // in.
            var followUp = await AddFollowUp(customerId, " Call next week ", new DateTime(2027, 3, 1));
            Assert.Equal("Ravi", (string)followUp["customerName"]);
            Assert.Equal("Call next week", (string)followUp["followUpComments"]);
            Assert.Equal(new DateTime(2027, 3, 1), (DateTime)(await Get("api/customer/" + customerId))["nextServiceDate"]);
        }

        [Fact]
        public async Task FollowUpsAreListedByCustomerAndFound()
        {
            int ravi = await AddCustomer("Ravi");
            int kumar = await AddCustomer("Kumar");
            await AddFollowUp(ravi, "First call", new DateTime(2027, 3, 1));
            // Kumar's follow-up is added last, so id + 1 below matches no follow-up.
            int id = (int)(await AddFollowUp(kumar, "Second call", new DateTime(2027, 4, 1)))["followUpDetailId"];

            Assert.Equal(2, (await Get("api/followupdetails")).Count());
            Assert.Equal("Second call", (string)(await Get("api/followupdetails/customer/" + kumar)).Single()["followUpComments"]);
            Assert.Equal(kumar, (int)(await Get("api/followupdetails/" + id))["customerId"]);
            await Get("api/followupdetails/" + (id + 1), HttpStatusCode.NotFound);
            // Customer id 0 is refused as a bad request rather than reported as not found.
            await Get("api/followupdetails/customer/0", HttpStatusCode.BadRequest);
        }

        [Fact]
        public async Task EditChangesTheFollowUpAndTheCustomersDate()
        {
            int customerId = await AddCustomer("Ravi");
            int id = (int)(await AddFollowUp(customerId, "First call", new DateTime(2027, 3, 1)))["followUpDetailId"];

            // The vehicle number is padded with spaces to check that an edit trims it to "KA01".
            var edit = new { CustomerId = customerId, FollowUpComments = "Moved", VehicleNumber = " KA01 ", NextServiceDate = new DateTime(2027, 5, 1) };
            var updated = await Call(HttpMethod.Put, "api/followupdetails/" + id, edit, HttpStatusCode.OK);
            Assert.Equal("Follow-up detail updated successfully.", (string)updated["message"]);
            var followUp = await Get("api/followupdetails/" + id);
            Assert.Equal("Moved", (string)followUp["followUpComments"]);
            Assert.Equal("KA01", (string)followUp["vehicleNumber"]);
            Assert.Equal(new DateTime(2027, 5, 1), (DateTime)(await Get("api/customer/" + customerId))["nextServiceDate"]);

            await Call(HttpMethod.Put, "api/followupdetails/" + (id + 1), edit, HttpStatusCode.NotFound);
        }

        [Fact]
        public async Task DeletedFollowUpIsGone()
        {
            int customerId = await AddCustomer("Ravi");
            int id = (int)(await AddFollowUp(customerId, "First call", new DateTime(2027, 3, 1)))["followUpDetailId"];

            await Call(HttpMethod.Delete, "api/followupdetails/" + id, null, HttpStatusCode.OK);
            await Get("api/followupdetails/" + id, HttpStatusCode.NotFound);
            Assert.Empty(await Get("api/followupdetails"));
            await Call(HttpMethod.Delete, "api/followupdetails/" + id, null, HttpStatusCode.NotFound);
        }

        [Fact]
        public async Task AddRefusesBlankCommentAndUnknownCustomer()
        {
            int customerId = await AddCustomer("Ravi");

            var blank = await Call(HttpMethod.Post, "api/followupdetails", new { CustomerId = customerId, FollowUpComments = " " }, HttpStatusCode.BadRequest);
            Assert.Equal("Follow-Up Comment is required.", (string)blank["message"]);
            // An id with no customer gives 400 with a message, not 404; the count of 0 shows
            // neither refused post saved a row.
            var unknown = await Call(HttpMethod.Post, "api/followupdetails", new { CustomerId = customerId + 1, FollowUpComments = "Call" }, HttpStatusCode.BadRequest);
            Assert.Equal("Invalid customer selected.", (string)unknown["message"]);
            Assert.Equal(0L, Count("followUpDetails"));
        }
    }
}
