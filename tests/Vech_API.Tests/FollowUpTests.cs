/*
 * Tests for the follow-up lists that find customers whose next service date falls on a day or
 * within a range. Customers are made by posting job cards, which carry the customer, vehicle and
 * next service date together. The checks cover today's list with the latest job card's number, a
 * single day, and a range that includes its last day and refuses a reversed order.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace Vech_API.Tests
{
    public class FollowUpTests : ApiTestBase
    {
        /// <summary>
        /// Read once for the class, so every card and query in a run uses the same day.
        /// </summary>
        private static readonly DateTime Today = DateTime.Today;

        /// <summary>Adds a customer through a job card, due for service on the given day.</summary>
        private Task<Newtonsoft.Json.Linq.JToken> AddJobCard(string name, string regNo, DateTime nextService)
        {
            // Each card is dated 9:00 today and has one line item.
            var card = new
            {
                JobDateTime = Today.AddHours(9),
                CustomerName = name,
                MobileNumber = "9800000000",
                RegNo = regNo,
                NextServiceDate = nextService,
                LineItems = new[] { new { Description = "Oil change", Quantity = 1, Rate = 450 } }
            };
            return Call(HttpMethod.Post, "api/JobCard", card, HttpStatusCode.OK);
        }

        [Fact]
        public async Task TodayListsCustomersDueTodayWithTheirLatestJobCard()
        {
            await AddJobCard("Ravi", "KA01AB1234", Today);
            await AddJobCard("Kumar", "KA02CD5678", Today.AddDays(1));

            var due = (await Get("api/FollowUp/Today")).Single();
            Assert.Equal("Ravi", (string)due["customerName"]);
            Assert.Equal("KA01AB1234", (string)due["regNo"]);
            // The card number is "JC-", the day as yyyyMMdd, then a four-digit counter; Ravi's
            // card is the first posted today, so it ends in 0001.
            Assert.Equal("JC-" + Today.ToString("yyyyMMdd") + "-0001", (string)due["jobCardNo"]);
        }

        [Fact]
        public async Task ByDateListsCustomersDueThatDay()
        {
            await AddJobCard("Ravi", "KA01AB1234", Today);
            await AddJobCard("Kumar", "KA02CD5678", Today.AddDays(3));

            var due = await Get("api/FollowUp/ByDate?date=" + Today.AddDays(3).ToString("yyyy-MM-dd"));
            Assert.Equal("Kumar", (string)due.Single()["customerName"]);
        }

        [Fact]
        public async Task BetweenDatesIncludesTheLastDayAndRefusesAReversedRange()
        {
            await AddJobCard("Ravi", "KA01AB1234", Today.AddDays(2));
            await AddJobCard("Kumar", "KA02CD5678", Today.AddDays(1));
            await AddJobCard("Anand", "KA03EF9012", Today.AddDays(3));

            var due = await Get("api/FollowUp/BetweenDates?fromDate=" + Today.AddDays(1).ToString("yyyy-MM-dd") + "&toDate=" + Today.AddDays(2).ToString("yyyy-MM-dd"));
            // Day 1 and day 2 are asked for, so Anand on day 3 is left out and Ravi on the last
            // day is kept; Kumar (day 1) comes before Ravi (day 2), so the list is in date order.
            Assert.Equal(new[] { "Kumar", "Ravi" }, due.Select(x => (string)x["customerName"]));

            // fromDate is two days after toDate, which gives 400 with a message.
            var reversed = await Get("api/FollowUp/BetweenDates?fromDate=" + Today.AddDays(2).ToString("yyyy-MM-dd") + "&toDate=" + Today.ToString("yyyy-MM-dd"), HttpStatusCode.BadRequest);
            Assert.Equal("From Date cannot be greater than To Date.", (string)reversed["message"]);
        }
    }
}
