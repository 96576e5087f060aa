/*
 * Checks that the API serves its Swagger 2.0 description in two forms. One is the HTML UI page
 * listing each operation by method and path; the other is the JSON document at swagger/docs/v1
 * with its title, version and parameter sources.
 */
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace Vech_API.Tests
{
    public class SwaggerTests : ApiTestBase
    {
        [Fact]
        public async Task SwaggerUiListsTheOperationsOfTheDocument()
        {
            var response = await Client.GetAsync("swagger/ui/index");
            string html = await response.Content.ReadAsStringAsync();
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("text/html", response.Content.Headers.ContentType.MediaType);
            Assert.Contains("<title>Vech API Swagger UI</title>", html);
            Assert.Contains("<b>POST</b> /api/home/login", html);
            Assert.Contains("<b>PUT</b> /api/customer/{id}/NextServiceDate", html);

            var document = await Get("swagger/docs/v1");
            Assert.Equal("2.0", (string)document["swagger"]);
            Assert.Equal("Vech API", (string)document["info"]["title"]);
            Assert.Equal("v1", (string)document["info"]["version"]);
            // For a customer put, the id comes first and is taken from the path, with the body
            // second.
            var put = document["paths"]["/api/customer/{id}"]["put"]["parameters"];
            Assert.Equal("path", (string)put[0]["in"]);
            Assert.Equal("body", (string)put[1]["in"]);
            // The follow-up date range takes its dates from the query string, in date-time format.
            var between = document["paths"]["/api/FollowUp/BetweenDates"]["get"]["parameters"];
            Assert.Equal("query", (string)between[0]["in"]);
            Assert.Equal("date-time", (string)between[0]["format"]);
        }
    }
}
