/*
 * Tests for the customer endpoints, driven over HTTP against a fresh database for each test. They
 * pin down the API's behaviour: names are trimmed, duplicates are refused by name and mobile
 * (ignoring case and surrounding spaces), and the next service date is set only by its own
 * endpoint. Deleting hides a customer but keeps its row, and search matches part of the name or
 * the mobile.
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
    public class CustomerTests : ApiTestBase
    {
        /// <summary>
        /// A successful add answers 201 Created with the new customer in camelCase JSON; the id is
        /// read from it.
        /// </summary>
        private async Task<int> Add(string name, string mobile)
        {
            var added = await Call(HttpMethod.Post, "api/customer", new { CustomerName = name, MobileNumber = mobile, Address = "Main Road" }, HttpStatusCode.Created);
            return (int)added["customerId"];
        }

        [Fact]
        public async Task AddedCustomerIsListedAndFound()
        {
            // The name is sent with spaces around it so the list can show it was trimmed to
            // "Ravi".
            int id = await Add(" Ravi ", "9876543210");

            var list = await Get("api/customer");
            Assert.Equal("Ravi", (string)list.Single()["customerName"]);
            var customer = await Get("api/customer/" + id);
            Assert.Equal("9876543210", (string)customer["mobileNumber"]);
            // Only one customer exists, so id + 1 is an id that was never used.
            await Get("api/customer/" + (id + 1), HttpStatusCode.NotFound);
        }

        [Fact]
        public async Task AddRefusesDuplicatesAndBlankFields()
        {
            await Add("Ravi", "9876543210");
            // "ravi " matches the existing "Ravi" once trimmed and compared ignoring case, and the
            // mobile is the same, so this counts as a duplicate.
            var duplicate = await Call(HttpMethod.Post, "api/customer", new { CustomerName = "ravi ", MobileNumber = "9876543210" }, HttpStatusCode.BadRequest);
            Assert.Equal("Customer already exists.", (string)duplicate["message"]);
            var blankName = await Call(HttpMethod.Post, "api/customer", new { CustomerName = " ", MobileNumber = "1" }, HttpStatusCode.BadRequest);
            Assert.Equal("Customer Name is required.", (string)blankName["message"]);
            // MobileNumber is left out entirely, which is refused the same way as a blank value.
            var blankMobile = await Call(HttpMethod.Post, "api/customer", new { CustomerName = "Ravi" }, HttpStatusCode.BadRequest);
            Assert.Equal("Mobile Number is required.", (string)blankMobile["message"]);

            // The same name with a different mobile is accepted, so a duplicate needs both to
            // match; the count of 2 also shows the refused posts saved nothing.
            await Add("Ravi", "9000000000");
            Assert.Equal(2L, Count("Customers"));
        }

        [Fact]
        public async Task EditChangesTheCustomerButKeepsItsNextServiceDate()
        {
            int id = await Add("Ravi", "9876543210");
            int other = await Add("Kumar", "9123456789");
            // The date is set before the edit, and the edit body carries no NextServiceDate, so
            // the check below shows an edit leaves the date alone.
            await Call(HttpMethod.Put, "api/customer/" + id + "/NextServiceDate", new { NextServiceDate = new DateTime(2027, 1, 15) }, HttpStatusCode.OK);

            var updated = await Call(HttpMethod.Put, "api/customer/" + id, new { CustomerName = "Ravi Kumar", MobileNumber = "9876543210", Address = "New Road" }, HttpStatusCode.OK);
            Assert.Equal("Customer updated successfully.", (string)updated["message"]);
            var customer = await Get("api/customer/" + id);
            Assert.Equal("Ravi Kumar", (string)customer["customerName"]);
            Assert.Equal("New Road", (string)customer["address"]);
            Assert.Equal(new DateTime(2027, 1, 15), (DateTime)customer["nextServiceDate"]);

            // Renaming the other customer to the first one's new name, in capitals and with the
            // same mobile, clashes with it.
            var duplicate = await Call(HttpMethod.Put, "api/customer/" + other, new { CustomerName = "RAVI KUMAR", MobileNumber = "9876543210" }, HttpStatusCode.BadRequest);
            Assert.Equal("Customer already exists.", (string)duplicate["message"]);
            await Call(HttpMethod.Put, "api/customer/" + (other + 1), new { CustomerName = "X", MobileNumber = "1" }, HttpStatusCode.NotFound);
        }

        [Fact]
        public async Task NextServiceDateIsSetAndCleared()
        {
            int id = await Add("Ravi", "9876543210");

            var set = await Call(HttpMethod.Put, "api/customer/" + id + "/NextServiceDate", new { NextServiceDate = new DateTime(2027, 1, 15) }, HttpStatusCode.OK);
            Assert.Equal(new DateTime(2027, 1, 15), (DateTime)set["data"]["nextServiceDate"]);
            Assert.Equal(new DateTime(2027, 1, 15), (DateTime)(await Get("api/customer/" + id))["nextServiceDate"]);

            // An empty body clears the date; the next GET shows a JSON null.
            await Call(HttpMethod.Put, "api/customer/" + id + "/NextServiceDate", new { }, HttpStatusCode.OK);
            Assert.Equal(JTokenType.Null, (await Get("api/customer/" + id))["nextServiceDate"].Type);
            await Call(HttpMethod.Put, "api/customer/" + (id + 1) + "/NextServiceDate", new { }, HttpStatusCode.NotFound);
        }

        [Fact]
        public async Task DeletedCustomerIsGoneButItsRowStays()
        {
            int id = await Add("Ravi", "9876543210");

            var deleted = await Call(HttpMethod.Delete, "api/customer/" + id, null, HttpStatusCode.OK);
            Assert.Equal("Customer deleted successfully.", (string)deleted["message"]);
            await Get("api/customer/" + id, HttpStatusCode.NotFound);
            Assert.Empty(await Get("api/customer"));
            await Call(HttpMethod.Delete, "api/customer/" + id, null, HttpStatusCode.NotFound);
            // The count of 1 after the delete shows the row is kept in the table and only hidden
            // from the API.
            Assert.Equal(1L, Count("Customers"));

            // Re-adding the deleted customer's name and mobile still gets 201, so hidden customers
            // do not count as duplicates.
            await Add("Ravi", "9876543210");
        }

        [Fact]
        public async Task SearchMatchesNameOrMobile()
        {
            await Add("Ravi", "9876543210");
            await Add("Kumar", "9123456789");

            // "RAV" finds "Ravi", so name search ignores case and matches part of the name;
            // "91234" matches the start of Kumar's mobile.
            Assert.Equal("Ravi", (string)(await Get("api/customer/Search?term=RAV")).Single()["customerName"]);
            Assert.Equal("Kumar", (string)(await Get("api/customer/Search?term=91234")).Single()["customerName"]);
            // A term of one space (%20) returns an empty list rather than every customer.
            Assert.Empty(await Get("api/customer/Search?term=%20"));
        }
    }
}
