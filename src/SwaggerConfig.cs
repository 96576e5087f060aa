/*
 * Turns on Swagger generation for one API version, v1, and the Swagger UI with its own page title.
 * When several actions share a path and method, the first description is kept.
 */
using System.Linq;
using System.Web.Http;
using Swashbuckle.Application;

namespace Vech_API
{
    public static class SwaggerConfig
    {
        public static void Register(HttpConfiguration config)
        {
            config
                .EnableSwagger(c =>
                {
                    c.SingleApiVersion("v1", "Vech API");
                    c.ResolveConflictingActions(apiDescriptions => apiDescriptions.First());
                })
                .EnableSwaggerUi(c =>
                {
                    c.DocumentTitle("Vech API Swagger UI");
                });
        }
    }
}
