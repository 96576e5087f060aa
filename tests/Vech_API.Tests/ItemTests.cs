/*
 * Tests for the item endpoints, each on a fresh database. Names are trimmed and must be unique
 * ignoring case, the default rate must be zero or more, and edits keep both rules. Deleted items
 * vanish from lookups and lists, and search matches part of the name, ignoring case.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace Vech_API.Tests
{
    public class ItemTests : ApiTestBase
    {
        /// <summary>
        /// Adding answers 201 Created; the new id is read from the camelCase "itemId".
        /// </summary>
        private async Task<int> Add(string name, decimal rate)
        {
            var added = await Call(HttpMethod.Post, "api/items", new { ItemName = name, DefaultRate = rate }, HttpStatusCode.Created);
            return (int)added["itemId"];
        }

        [Fact]
        public async Task AddedItemIsListedAndFound()
        {
            // A fractional rate checks that 450.5 comes back unrounded, and the padded name checks
            // trimming.
            int id = await Add(" Oil change ", 450.5m);

            Assert.Equal("Oil change", (string)(await Get("api/items")).Single()["itemName"]);
            Assert.Equal(450.5m, (decimal)(await Get("api/items/" + id))["defaultRate"]);
            await Get("api/items/" + (id + 1), HttpStatusCode.NotFound);
        }

        [Fact]
        public async Task AddRefusesNegativeRateBlankNameAndDuplicates()
        {
            // The name is valid here, so the 400 is due to the rate of -1 alone.
            var negative = await Call(HttpMethod.Post, "api/items", new { ItemName = "Oil change", DefaultRate = -1 }, HttpStatusCode.BadRequest);
            Assert.Equal("Default Rate should be 0 or greater.", (string)negative["message"]);
            var blank = await Call(HttpMethod.Post, "api/items", new { ItemName = " ", DefaultRate = 1 }, HttpStatusCode.BadRequest);
            Assert.Equal("Item Name is required.", (string)blank["message"]);

            // A rate of exactly 0 is accepted, matching the "0 or greater" rule.
            await Add("Oil change", 0);
            // "OIL CHANGE" clashes with "Oil change", so the check ignores case; the count of 1
            // shows neither refused post saved a row.
            var duplicate = await Call(HttpMethod.Post, "api/items", new { ItemName = "OIL CHANGE", DefaultRate = 1 }, HttpStatusCode.BadRequest);
            Assert.Equal("Item already exists.", (string)duplicate["message"]);
            Assert.Equal(1L, Count("Items"));
        }

        [Fact]
        public async Task EditChangesNameAndRate()
        {
            int id = await Add("Oil change", 450);
            int other = await Add("Washing", 100);

            var updated = await Call(HttpMethod.Put, "api/items/" + id, new { ItemName = "Engine oil", DefaultRate = 500 }, HttpStatusCode.OK);
            Assert.Equal("Item updated successfully.", (string)updated["message"]);
            var item = await Get("api/items/" + id);
            Assert.Equal("Engine oil", (string)item["itemName"]);
            Assert.Equal(500m, (decimal)item["defaultRate"]);

            // Renaming the second item to the first one's new name in lower case is refused as a
            // duplicate.
            await Call(HttpMethod.Put, "api/items/" + other, new { ItemName = "engine oil", DefaultRate = 1 }, HttpStatusCode.BadRequest);
            // Editing the item to its own current name with a negative rate is refused, so the
            // rate rule also holds on edit.
            await Call(HttpMethod.Put, "api/items/" + id, new { ItemName = "Engine oil", DefaultRate = -5 }, HttpStatusCode.BadRequest);
            // other + 1 is beyond both added items, so it matches no item.
            await Call(HttpMethod.Put, "api/items/" + (other + 1), new { ItemName = "X", DefaultRate = 1 }, HttpStatusCode.NotFound);
        }

        [Fact]
        public async Task DeletedItemIsGone()
        {
            int id = await Add("Oil change", 450);

            var deleted = await Call(HttpMethod.Delete, "api/items/" + id, null, HttpStatusCode.OK);
            Assert.Equal("Item deleted successfully.", (string)deleted["message"]);
            await Get("api/items/" + id, HttpStatusCode.NotFound);
            Assert.Empty(await Get("api/items"));
            await Call(HttpMethod.Delete, "api/items/" + id, null, HttpStatusCode.NotFound);
        }

        [Fact]
        public async Task SearchMatchesPartOfTheName()
        {
            await Add("Oil change", 450);
            await Add("Washing", 100);

            Assert.Equal("Oil change", (string)(await Get("api/items/Search?term=CHAN")).Single()["itemName"]);
            // An empty search term returns an empty list rather than every item.
            Assert.Empty(await Get("api/items/Search?term="));
        }
    }
}
