/*
 * Each test class gets a new instance per xUnit test, so each test runs on its own temporary
 * folder with a new SQLite database built from schema.sql, and its own in-memory server wired by
 * the program's WebApiConfig and SwaggerConfig. Tests call the API through Send, Call and Get,
 * which check status codes and parse JSON. They inspect rows directly with Execute and Count.
 * Dispose releases the client, the server and the pooled SQLite connections before the folder is
 * deleted.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Vech_API.Tests
{
    /// <summary>
    /// The program as it joins itself: WebApiConfig and SwaggerConfig on a new HttpConfiguration,
    /// an in-memory HttpServer, and EF6 on a fresh SQLite database made from App_Data/schema.sql.
    /// </summary>
    public abstract class ApiTestBase : IDisposable
    {
        private readonly HttpServer _server;
        private readonly string _dataDirectory;
        protected readonly HttpClient Client;

        protected ApiTestBase()
        {
            // A new GUID per instance keeps tests from sharing or reusing a database file.
            _dataDirectory = Path.Combine(Path.GetTempPath(), "vech-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dataDirectory);
            // Connection strings that use |DataDirectory| resolve to this folder from now on, for
            // the whole AppDomain.
            AppDomain.CurrentDomain.SetData("DataDirectory", _dataDirectory);
            // Execute opens vech.db in the new folder, which creates the file, then runs the
            // schema script there before any request reaches the API.
            Execute(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql")));

            var config = new HttpConfiguration();
            WebApiConfig.Register(config);
            SwaggerConfig.Register(config);
            _server = new HttpServer(config);
            Client = new HttpClient(_server) { BaseAddress = new Uri("http://localhost/") };
        }

        protected Task<HttpResponseMessage> Send(HttpMethod method, string url, object body = null)
        {
            var request = new HttpRequestMessage(method, url);
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }

            return Client.SendAsync(request);
        }

        /// <summary>Sends the request, checks the status code and returns the JSON answer.</summary>
        protected async Task<JToken> Call(HttpMethod method, string url, object body, HttpStatusCode expected)
        {
            var response = await Send(method, url, body);
            string text = response.Content == null ? null : await response.Content.ReadAsStringAsync();
            // The failure message carries the method, URL, actual status and body, so a wrong
            // status shows the server's error text.
            Assert.True(expected == response.StatusCode, method + " " + url + ": " + response.StatusCode + " " + text);
            // An empty or missing body gives null rather than a parse error, which suits responses
            // such as 404 with no content.
            return string.IsNullOrEmpty(text) ? null : JToken.Parse(text);
        }

        protected Task<JToken> Get(string url, HttpStatusCode expected = HttpStatusCode.OK)
        {
            return Call(HttpMethod.Get, url, null, expected);
        }

        /// <summary>Runs SQL straight against the test database and returns the first value.</summary>
        protected object Execute(string sql, params object[] values)
        {
            using (var connection = new SQLiteConnection("Data Source=" + Path.Combine(_dataDirectory, "vech.db")))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    for (int i = 0; i < values.Length; i++)
                    {
                        // Values bind in order as @p0, @p1 and so on, so the SQL must use those
                        // names.
                        command.Parameters.AddWithValue("@p" + i, values[i]);
                    }

                    return command.ExecuteScalar();
                }
            }
        }

        protected long Count(string table)
        {
            return Convert.ToInt64(Execute("SELECT COUNT(*) FROM " + table));
        }

        public void Dispose()
        {
            Client.Dispose();
            _server.Dispose();
            // Pooled SQLite connections keep the database file open, so they are cleared first, or
            // the delete below could fail.
            SQLiteConnection.ClearAllPools();
            try
            {
                // An IOException while deleting is ignored, so a leftover temp folder does not
                // fail the test.
                Directory.Delete(_dataDirectory, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
