/*
 * Exercises the job card endpoints end to end over HTTP through the inherited Call, Get and Count
 * helpers. The areas covered are saving, numbering and totalling cards, editing, soft deletion,
 * day and date-range listings, PDF downloads, suggestion and search lookups, and validation. Card
 * builds one valid request body, and each test changes single fields of it before posting it with
 * Save or Add. The assertions expect each test to start with no job cards, customers or items:
 * card numbers end in 0001 and job card ids run 1, 2, 3.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Vech_API.Tests
{
    public class JobCardTests : ApiTestBase
    {
        /// <summary>
        /// Prefix for card numbers made on today's date, in yyyyMMdd form. The tests append a
        /// four-digit sequence to it: 0001 for the first card and 0002 for the next. It is computed
        /// once, when the class is first used.
        /// </summary>
        private static readonly string TodayNumber = "JC-" + DateTime.Today.ToString("yyyyMMdd") + "-";

        /// <summary>
        /// Builds a request body that passes every validation rule. It is a JObject so tests can
        /// overwrite or null single fields. With these items the total is 2 × 150 + 1 × 99.5 =
        /// 399.5, and a paid amount of 100 leaves a balance of 299.5. Request properties are
        /// PascalCase, while the responses read back are camelCase.
        /// </summary>
        private static JObject Card(string customerName = "Ravi", string mobileNumber = "9876543210", string regNo = "KA01AB1234")
        {
            return JObject.FromObject(new
            {
                JobDateTime = DateTime.Today.AddHours(10),
                CustomerName = customerName,
                MobileNumber = mobileNumber,
                RegNo = regNo,
                PaidAmount = 100,
                PaymentMode = "Cash",
                LineItems = new[]
                {
                    new { Description = "Oil change", Quantity = 2m, Rate = 150m },
                    new { Description = "Washing", Quantity = 1m, Rate = 99.5m }
                }
            });
        }

        /// <summary>
        /// Posts a card and hands the expected status on to Call. It defaults to OK, so the failing
        /// cases pass BadRequest explicitly.
        /// </summary>
        private async Task<JToken> Save(JObject card, HttpStatusCode expected = HttpStatusCode.OK)
        {
            return await Call(HttpMethod.Post, "api/JobCard", card, expected);
        }

        /// <summary>
        /// Saves a card that is expected to succeed and returns the new id, read from
        /// data.jobCardId in the response.
        /// </summary>
        private async Task<int> Add(JObject card)
        {
            return (int)(await Save(card))["data"]["jobCardId"];
        }

        [Fact]
        public async Task AddNumbersAndTotalsTheCardAndRecordsCustomerAndItems()
        {
            var saved = await Save(Card());
            Assert.Equal("Job Card saved successfully.", (string)saved["message"]);
            // The first card of the day gets sequence 0001; the last line of this test checks that
            // the next save gets 0002.
            Assert.Equal(TodayNumber + "0001", (string)saved["data"]["jobCardNo"]);

            var card = await Get("api/JobCard/" + (int)saved["data"]["jobCardId"]);
            Assert.Equal(TodayNumber + "0001", (string)card["jobCardNo"]);
            // Each line amount is quantity times rate: 2 × 150 = 300 and 1 × 99.5 = 99.5.
            Assert.Equal(new[] { 300m, 99.5m }, card["lineItems"].Select(x => (decimal)x["amount"]));
            Assert.Equal(399.5m, (decimal)card["totalAmount"]);
            Assert.Equal(299.5m, (decimal)card["balanceAmount"]);

            // Saving the card also records its customer, so exactly one customer exists here.
            var customer = (await Get("api/customer")).Single();
            Assert.Equal("9876543210", (string)customer["mobileNumber"]);
            // No next service date was sent, so the server fills in a date two months ahead with
            // no time part, even though the job time is 10:00.
            Assert.Equal(DateTime.Today.AddMonths(2), (DateTime)card["nextServiceDate"]);
            // Each line item description is also recorded in the items list, in the order the
            // items were given.
            Assert.Equal(new[] { "Oil change", "Washing" }, (await Get("api/items")).Select(x => (string)x["itemName"]));
            Assert.Equal(TodayNumber + "0002", (string)(await Save(Card("Kumar")))["data"]["jobCardNo"]);
        }

        [Fact]
        public async Task EditReplacesTheLineItemsAndKeepsTheNumber()
        {
            int id = await Add(Card());
            var edit = Card();
            edit["LineItems"] = JArray.FromObject(new[] { new { Description = "Brake check", Quantity = 1m, Rate = 250m } });

            // The put targets the saved card's id, and its body carries one new item in place of
            // the two saved ones.
            var updated = await Call(HttpMethod.Put, "api/JobCard/" + id, edit, HttpStatusCode.OK);
            Assert.Equal("Job Card updated successfully.", (string)updated["message"]);
            Assert.Equal(TodayNumber + "0001", (string)updated["data"]["jobCardNo"]);

            var card = await Get("api/JobCard/" + id);
            Assert.Equal("Brake check", (string)card["lineItems"].Single()["description"]);
            Assert.Equal(250m, (decimal)card["totalAmount"]);
            // The two original rows still exist in the line item table beside the new one, so
            // replacing items does not physically remove them, yet the card read back shows only
            // the new item.
            Assert.Equal(3L, Count("JobCardLineItems"));
            // An id with no card is answered with BadRequest, not NotFound.
            await Call(HttpMethod.Put, "api/JobCard/" + (id + 1), edit, HttpStatusCode.BadRequest);
        }

        [Fact]
        public async Task DeleteIsSoft()
        {
            int id = await Add(Card());

            var deleted = await Call(HttpMethod.Delete, "api/JobCard/" + id, null, HttpStatusCode.OK);
            Assert.Equal("Job Card deleted successfully.", (string)deleted["message"]);
            // After deletion the card is hidden from both lookup by id and today's list.
            await Get("api/JobCard/" + id, HttpStatusCode.NotFound);
            Assert.Empty(await Get("api/JobCard"));
            // The row still counts in the JobCards table, which is what makes the delete soft.
            Assert.Equal(1L, Count("JobCards"));
            // Deleting a card that is already deleted is refused with BadRequest.
            var again = await Call(HttpMethod.Delete, "api/JobCard/" + id, null, HttpStatusCode.BadRequest);
            Assert.Equal("Invalid Job Card selected.", (string)again["message"]);
        }

        [Fact]
        public async Task TodaysListLeavesOutOtherDays()
        {
            await Add(Card());
            var yesterday = Card("Kumar");
            // The time is 23:00 yesterday, one hour before today starts, so only Ravi's card
            // belongs in today's list.
            yesterday["JobDateTime"] = DateTime.Today.AddDays(-1).AddHours(23);
            await Add(yesterday);

            Assert.Equal("Ravi", (string)(await Get("api/JobCard")).Single()["customerName"]);
        }

        /// <summary>
        /// Each PDF action is served as an attachment named with its prefix plus the card id. The
        /// bill and invoice actions share the Invoice_ prefix.
        /// </summary>
        [Theory]
        [InlineData("DownloadJobCardPdf", "JobCard_")]
        [InlineData("DownloadBillPdf", "Invoice_")]
        [InlineData("DownloadInvoicePdf", "Invoice_")]
        public async Task PdfDownloadsAreAttachments(string action, string filePrefix)
        {
            int id = await Add(Card());

            var response = await Client.GetAsync("api/JobCard/" + id + "/" + action);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("application/pdf", response.Content.Headers.ContentType.MediaType);
            Assert.Equal("attachment", response.Content.Headers.ContentDisposition.DispositionType);
            Assert.Equal(filePrefix + id + ".pdf", response.Content.Headers.ContentDisposition.FileName);
            // ASCII decoding lets the raw PDF bytes be searched for the header and for text.
            string pdf = Encoding.ASCII.GetString(await response.Content.ReadAsByteArrayAsync());
            Assert.StartsWith("%PDF", pdf);
            // The customer name must appear in the raw bytes as a PDF literal string in
            // parentheses.
            Assert.Contains("(Ravi)", pdf);

            // A card id that does not exist gives NotFound for every PDF action.
            await Get("api/JobCard/" + (id + 1) + "/" + action, HttpStatusCode.NotFound);
        }

        [Fact]
        public async Task InvoiceCarriesEveryLineItemOntoFurtherPages()
        {
            var card = Card();
            // Forty items, Part 1 to Part 40, at 10 each, which is too many for a single invoice
            // page.
            card["LineItems"] = JArray.FromObject(Enumerable.Range(1, 40).Select(i => new { Description = "Part " + i, Quantity = 1m, Rate = 10m }));
            int id = await Add(card);

            var response = await Client.GetAsync("api/JobCard/" + id + "/DownloadInvoicePdf");
            string pdf = Encoding.ASCII.GetString(await response.Content.ReadAsByteArrayAsync());
            // The page tree must count two pages, and every item must still be printed on one of
            // them.
            Assert.Contains("/Count 2", pdf);
            Assert.All(Enumerable.Range(1, 40), i => Assert.Contains("(Part " + i + ")", pdf));
        }

        [Fact]
        public async Task VehicleSuggestionsOfferEachVehicleOnce()
        {
            // The first two registration numbers differ only by case and a trailing space, so they
            // count as one vehicle.
            await Add(Card(regNo: "ka01ab1234"));
            await Add(Card(regNo: "KA01AB1234 "));
            await Add(Card("Kumar", "9123456789", "KA02CD5678"));

            var suggestions = await Get("api/Vehicle/Search?term=ab12");
            // The term matches inside the number regardless of case, and card 3 does not contain
            // ab12. The single suggestion points to card 2, the later of the two matching cards.
            Assert.Equal(2, (int)suggestions.Single()["jobCardId"]);
            // A term made only of a space (%20) yields no suggestions rather than every vehicle.
            Assert.Empty(await Get("api/Vehicle/Search?term=%20"));
        }

        [Fact]
        public async Task MobileSuggestionsOfferEachNumberOnce()
        {
            await Add(Card());
            // Cards 1 and 2 share the mobile number 9876543210, while card 3 has a different one.
            await Add(Card(regNo: "KA09ZZ0001"));
            await Add(Card("Kumar", "9123456789", "KA02CD5678"));

            var suggestions = await Get("api/Mobile/Search?term=98765");
            // As with vehicles, the repeated number gives one suggestion, taken from the later
            // card.
            Assert.Equal(2, (int)suggestions.Single()["jobCardId"]);
            // The term is also matched against customer names, here finding Kumar.
            Assert.Equal("Kumar", (string)(await Get("api/Mobile/Search?term=Kum")).Single()["customerName"]);
            Assert.Empty(await Get("api/Mobile/Search?term="));
        }

        [Fact]
        public async Task SearchFindsCardsByMobileAndOrVehicleNumber()
        {
            await Add(Card());
            await Add(Card("Kumar", "9123456789", "KA02CD5678"));

            Assert.Equal("Ravi", (string)(await Get("api/JobCard/Search?mobileNumber=98765")).Single()["customerName"]);
            Assert.Equal("Kumar", (string)(await Get("api/JobCard/Search?vehicleNumber=ka02")).Single()["customerName"]);
            // Both filters must match together, so Ravi's mobile with Kumar's vehicle finds
            // nothing.
            Assert.Empty(await Get("api/JobCard/Search?mobileNumber=98765&vehicleNumber=KA02"));
            // Two blank filters return nothing, not every card.
            Assert.Empty(await Get("api/JobCard/Search?mobileNumber=&vehicleNumber="));
        }

        [Fact]
        public async Task ReportsListTodayARangeAndOneCard()
        {
            int id = await Add(Card());
            var older = Card("Kumar");
            // Midnight three days ago falls on the same day as fromDate, so this card tests that
            // the range includes its start day.
            older["JobDateTime"] = DateTime.Today.AddDays(-3);
            await Add(older);
            string from = DateTime.Today.AddDays(-3).ToString("yyyy-MM-dd");
            string to = DateTime.Today.ToString("yyyy-MM-dd");

            Assert.Equal("Ravi", (string)(await Get("api/Reports/JobCardsToday")).Single()["customerName"]);
            // Both ends of the range are inclusive: three days ago through today gives both cards.
            Assert.Equal(2, (await Get("api/Reports/JobCardsBetweenDates?fromDate=" + from + "&toDate=" + to)).Count());
            var reversed = await Get("api/Reports/JobCardsBetweenDates?fromDate=" + to + "&toDate=" + from, HttpStatusCode.BadRequest);
            Assert.Equal("From Date cannot be greater than To Date.", (string)reversed["message"]);
            Assert.Equal(2, (await Get("api/Reports/JobCardDetails/" + id))["lineItems"].Count());
            await Get("api/Reports/JobCardDetails/" + (id + 5), HttpStatusCode.NotFound);
        }

        /// <summary>
        /// Each case breaks one field of an otherwise valid card. The 400 case exceeds the 399.5
        /// total, and numeric values are sent as JSON strings.
        /// </summary>
        [Theory]
        [InlineData("JobDateTime", null, "Job Date Time is required.")]
        [InlineData("CustomerName", " ", "Customer Name is required.")]
        [InlineData("MobileNumber", "", "Mobile Number is required.")]
        [InlineData("RegNo", null, "Reg No is required.")]
        [InlineData("PaymentMode", "Card", "Payment Mode should be Cash or UPI.")]
        [InlineData("PaidAmount", "-1", "Paid Amount should be 0 or greater.")]
        [InlineData("PaidAmount", "400", "Paid Amount should not be greater than Total Amount.")]
        public async Task SaveRefusesInvalidCardsAndWritesNothing(string field, string value, string message)
        {
            var card = Card();
            // Assigning a null string stores a JSON null, so the required checks see a null value
            // rather than a missing property.
            card[field] = value;

            Assert.Equal(message, (string)(await Save(card, HttpStatusCode.BadRequest))["message"]);
            // A refused card must leave neither a job card nor a customer row behind.
            Assert.Equal(0L, Count("JobCards"));
            Assert.Equal(0L, Count("Customers"));
        }

        [Fact]
        public async Task SaveChecksTheLineItems()
        {
            var card = Card();
            // A lone item with a blank description counts as no valid item at all.
            card["LineItems"] = JArray.FromObject(new[] { new { Description = " ", Quantity = 1m, Rate = 1m } });
            Assert.Equal("At least one valid line item is required.", (string)(await Save(card, HttpStatusCode.BadRequest))["message"]);
            card["LineItems"] = JArray.FromObject(new[] { new { Description = "Oil change", Quantity = 0m, Rate = 1m } });
            Assert.Equal("Quantity should be greater than 0.", (string)(await Save(card, HttpStatusCode.BadRequest))["message"]);
            card["LineItems"] = JArray.FromObject(new[] { new { Description = "Oil change", Quantity = 1m, Rate = -1m } });
            Assert.Equal("Rate should be 0 or greater.", (string)(await Save(card, HttpStatusCode.BadRequest))["message"]);

            // An item with an empty description is dropped rather than checked, even with zero
            // quantity and a negative rate, so the card saves with its other two items. The
            // quantity and rate checks above therefore apply only to items that have a
            // description.
            card = Card();
            ((JArray)card["LineItems"]).Add(JObject.FromObject(new { Description = "", Quantity = 0m, Rate = -5m }));
            int id = await Add(card);
            Assert.Equal(2, (await Get("api/JobCard/" + id))["lineItems"].Count());
        }

        [Fact]
        public async Task SaveTakesPaymentModeInAnyCaseAndTheGivenNextServiceDate()
        {
            var card = Card();
            // Lowercase is accepted against Cash or UPI and is stored exactly as sent.
            card["PaymentMode"] = "upi";
            // A next service date given in the request replaces the two-month default.
            card["NextServiceDate"] = new DateTime(2027, 6, 1);
            int id = await Add(card);

            var saved = await Get("api/JobCard/" + id);
            Assert.Equal("upi", (string)saved["paymentMode"]);
            Assert.Equal(new DateTime(2027, 6, 1), (DateTime)saved["nextServiceDate"]);
        }
    }
}
