/*
 * Tests the single shop record and logging in with its credentials. The flow covers creating the
 * record on an empty database, reading it back, updating it by a second post or a put, and logging
 * in. Shop builds the post body with a fixed mobile number, address and login id, varying only the
 * name and password. The login calls show which password the stored record currently accepts.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace Vech_API.Tests
{
    public class ShopAndLoginTests : ApiTestBase
    {
        /// <summary>
        /// The default password, secret, is what the login calls send unless a test changes it.
        /// </summary>
        private static object Shop(string name, string password = "secret")
        {
            return new { ShopName = name, MobileNumber = "9000000001", Address = "Main Road", LoginId = "owner", Password = password };
        }

        [Fact]
        public async Task ShopSetUpOnAnEmptyDatabaseCanLogIn()
        {
            // No shop exists yet, so GET is answered with NotFound before the first post.
            await Get("api/shopdetails", HttpStatusCode.NotFound);
            var saved = await Call(HttpMethod.Post, "api/shopdetails", Shop("Speed Motors"), HttpStatusCode.OK);
            Assert.Equal("Shop details saved successfully.", (string)saved["message"]);
            // Execute reads the column straight from the database, and the stored password must
            // not equal the plain text that was sent.
            Assert.NotEqual("secret", (string)Execute("SELECT Password FROM ShopDetails"));

            // Spaces around the login id are trimmed before matching.
            var login = await Call(HttpMethod.Post, "api/home/login", new { LoginId = " owner ", Password = "secret" }, HttpStatusCode.OK);
            Assert.Equal("Speed Motors", (string)login["data"]["shopName"]);
            Assert.Equal("owner", (string)login["data"]["loginId"]);
            // The login response carries no password.
            Assert.Null(login["data"]["password"]);
        }

        [Fact]
        public async Task GetAnswersTheActiveShop()
        {
            await Call(HttpMethod.Post, "api/shopdetails", Shop("Speed Motors"), HttpStatusCode.OK);
            var shop = await Get("api/shopdetails");
            Assert.Equal("Speed Motors", (string)shop["shopName"]);
            // The active shop's rowStatus is 1.
            Assert.Equal(1, (int)shop["rowStatus"]);
        }

        [Fact]
        public async Task SecondPostUpdatesTheSameShop()
        {
            await Call(HttpMethod.Post, "api/shopdetails", Shop("Speed Motors"), HttpStatusCode.OK);
            // Once a shop is saved, a second post updates it instead of adding a row. Its password
            // replaces the old one, so logging in with secret is then refused.
            var updated = await Call(HttpMethod.Post, "api/shopdetails", Shop("Speed Motors II", "changed"), HttpStatusCode.OK);
            Assert.Equal("Shop details updated successfully.", (string)updated["message"]);
            Assert.Equal(1L, Count("ShopDetails"));
            Assert.Equal("Speed Motors II", (string)(await Get("api/shopdetails"))["shopName"]);
            await Call(HttpMethod.Post, "api/home/login", new { LoginId = "owner", Password = "secret" }, HttpStatusCode.Unauthorized);
        }

        [Fact]
        public async Task PostRefusesMissingFieldsAndSavesNothing()
        {
            var blankName = await Call(HttpMethod.Post, "api/shopdetails", Shop("  "), HttpStatusCode.BadRequest);
            Assert.Equal("Shop Name is required.", (string)blankName["message"]);
            var blankPassword = await Call(HttpMethod.Post, "api/shopdetails", Shop("Speed Motors", " "), HttpStatusCode.BadRequest);
            Assert.Equal("Password is required.", (string)blankPassword["message"]);
            // Neither refused post leaves a row behind.
            Assert.Equal(0L, Count("ShopDetails"));
        }

        [Fact]
        public async Task LoginRefusesBlankFieldsAndWrongCredentials()
        {
            await Call(HttpMethod.Post, "api/shopdetails", Shop("Speed Motors"), HttpStatusCode.OK);
            var noLogin = await Call(HttpMethod.Post, "api/home/login", new { LoginId = " ", Password = "secret" }, HttpStatusCode.BadRequest);
            Assert.Equal("LoginId is required.", (string)noLogin["message"]);
            // Leaving out the Password property counts as blank.
            var noPassword = await Call(HttpMethod.Post, "api/home/login", new { LoginId = "owner" }, HttpStatusCode.BadRequest);
            Assert.Equal("Password is required.", (string)noPassword["message"]);
            var wrong = await Call(HttpMethod.Post, "api/home/login", new { LoginId = "owner", Password = "wrong" }, HttpStatusCode.Unauthorized);
            Assert.Equal("Invalid login credentials.", (string)wrong["message"]);
        }

        [Fact]
        public async Task PutUpdatesShopDetails()
        {
            await Call(HttpMethod.Post, "api/shopdetails", Shop("Speed Motors"), HttpStatusCode.OK);
            int shopId = (int)(await Get("api/shopdetails"))["shopId"];

            // The put trims the name and stores the new password in non-plain form. The following
            // login with changed proves that password is now accepted.
            var updated = await Call(HttpMethod.Put, "api/shopdetails/" + shopId, Shop(" Fast Motors ", "changed"), HttpStatusCode.OK);
            Assert.Equal("Shop details updated successfully.", (string)updated["message"]);
            Assert.Equal("Fast Motors", (string)(await Get("api/shopdetails"))["shopName"]);
            Assert.NotEqual("changed", (string)Execute("SELECT Password FROM ShopDetails"));
            await Call(HttpMethod.Post, "api/home/login", new { LoginId = "owner", Password = "changed" }, HttpStatusCode.OK);

            // An id with no shop gives NotFound, and a blank name gives BadRequest.
            await Call(HttpMethod.Put, "api/shopdetails/" + (shopId + 1), Shop("Other"), HttpStatusCode.NotFound);
            var blank = await Call(HttpMethod.Put, "api/shopdetails/" + shopId, Shop(""), HttpStatusCode.BadRequest);
            Assert.Equal("Shop Name is required.", (string)blank["message"]);
        }

        /// <summary>
        /// The body sent back is exactly what GET returned, with only the name changed. The
        /// original password must still log in afterwards, so whatever that record holds for the
        /// password does not overwrite the stored one.
        /// </summary>
        [Fact]
        public async Task PutOfTheRecordGetGaveKeepsThePassword()
        {
            await Call(HttpMethod.Post, "api/shopdetails", Shop("Speed Motors"), HttpStatusCode.OK);
            var shop = await Get("api/shopdetails");
            shop["shopName"] = "Speed Motors II";

            await Call(HttpMethod.Put, "api/shopdetails/" + (int)shop["shopId"], shop, HttpStatusCode.OK);
            var login = await Call(HttpMethod.Post, "api/home/login", new { LoginId = "owner", Password = "secret" }, HttpStatusCode.OK);
            Assert.Equal("Speed Motors II", (string)login["data"]["shopName"]);
        }
    }
}
