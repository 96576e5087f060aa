/*
 * Sets up Web API routing and the single response format. Attribute routes are mapped before the
 * api/{controller}/{id} convention route, whose id is optional.
 */
using System.Web.Http;
using Newtonsoft.Json.Serialization;

namespace Vech_API
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            config.MapHttpAttributeRoutes();

            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );

            // Clearing drops the default XML and form formatters, so only JSON is written and
            // read.
            config.Formatters.Clear();
            config.Formatters.Add(new System.Net.Http.Formatting.JsonMediaTypeFormatter());
            // Responses use camelCase property names, and a reference that loops back is skipped
            // rather than throwing.
            config.Formatters.JsonFormatter.SerializerSettings.ReferenceLoopHandling =
                Newtonsoft.Json.ReferenceLoopHandling.Ignore;
            config.Formatters.JsonFormatter.SerializerSettings.ContractResolver =
                new CamelCasePropertyNamesContractResolver();
        }
    }
}
