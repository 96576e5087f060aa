// Stand-in for the Swashbuckle package (Swagger for ASP.NET Web API 2), which the package registry
// here does not serve. It holds only what SwaggerConfig calls. GET swagger/docs/{version} answers a
// Swagger 2.0 document built from the configuration's ApiExplorer, and GET swagger/ui/index a plain
// HTML page, rendered on the server, that lists the same operations.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;
using Newtonsoft.Json.Linq;

namespace Swashbuckle.Application
{
    public static class HttpConfigurationExtensions
    {
        public static SwaggerEnabledConfiguration EnableSwagger(this HttpConfiguration httpConfig, Action<SwaggerDocsConfig> configure)
        {
            var docsConfig = new SwaggerDocsConfig();
            configure(docsConfig);
            httpConfig.Routes.MapHttpRoute("swagger_docs", "swagger/docs/{apiVersion}", null, null,
                new SwaggerDocsHandler(httpConfig, docsConfig));
            return new SwaggerEnabledConfiguration(httpConfig, docsConfig);
        }
    }

    public class SwaggerDocsConfig
    {
        internal string Version { get; private set; }
        internal string Title { get; private set; }
        internal Func<IEnumerable<ApiDescription>, ApiDescription> ConflictResolver { get; private set; }

        public void SingleApiVersion(string version, string title)
        {
            Version = version;
            Title = title;
        }

        public void ResolveConflictingActions(Func<IEnumerable<ApiDescription>, ApiDescription> conflictingActionsResolver)
        {
            ConflictResolver = conflictingActionsResolver;
        }

        /// <summary>
        /// One operation per path and method, in path order; where actions share both, the resolver
        /// picks one (the first where none was given).
        /// </summary>
        internal IEnumerable<SwaggerOperation> Operations(HttpConfiguration httpConfig)
        {
            // Swashbuckle throws an exception that names the path and method when actions conflict
            // and no resolver was set; this stub quietly takes the first description instead.
            var resolver = ConflictResolver ?? (descriptions => descriptions.First());
            return httpConfig.Services.GetApiExplorer().ApiDescriptions
                .GroupBy(d => new { Path = "/" + d.RelativePath.Split('?')[0], Method = d.HttpMethod.Method.ToLowerInvariant() })
                .Select(g => new SwaggerOperation(g.Key.Path, g.Key.Method, g.Count() == 1 ? g.First() : resolver(g)))
                .OrderBy(o => o.Path, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }
    }

    public class SwaggerEnabledConfiguration
    {
        private readonly HttpConfiguration _httpConfig;
        private readonly SwaggerDocsConfig _docsConfig;

        internal SwaggerEnabledConfiguration(HttpConfiguration httpConfig, SwaggerDocsConfig docsConfig)
        {
            _httpConfig = httpConfig;
            _docsConfig = docsConfig;
        }

        public void EnableSwaggerUi(Action<SwaggerUiConfig> configure)
        {
            var uiConfig = new SwaggerUiConfig();
            configure(uiConfig);
            _httpConfig.Routes.MapHttpRoute("swagger_ui", "swagger/ui/{*assetPath}", null, null,
                new SwaggerUiHandler(_httpConfig, _docsConfig, uiConfig));
        }
    }

    public class SwaggerUiConfig
    {
        internal string Title { get; private set; } = "Swagger UI";

        public void DocumentTitle(string title)
        {
            Title = title;
        }
    }

    internal class SwaggerOperation
    {
        public SwaggerOperation(string path, string method, ApiDescription description)
        {
            Path = path;
            Method = method;
            Description = description;
        }

        public string Path { get; }
        public string Method { get; }
        public ApiDescription Description { get; }
    }

    internal class SwaggerDocsHandler : HttpMessageHandler
    {
        private readonly HttpConfiguration _httpConfig;
        private readonly SwaggerDocsConfig _docsConfig;

        public SwaggerDocsHandler(HttpConfiguration httpConfig, SwaggerDocsConfig docsConfig)
        {
            _httpConfig = httpConfig;
            _docsConfig = docsConfig;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var version = request.GetRouteData().Values["apiVersion"] as string;
            if (!string.Equals(version, _docsConfig.Version, StringComparison.OrdinalIgnoreCase))
            {
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.NotFound));
            }

            var paths = new JObject();
            foreach (var operation in _docsConfig.Operations(_httpConfig))
            {
                if (paths[operation.Path] == null)
                {
                    paths[operation.Path] = new JObject();
                }

                paths[operation.Path][operation.Method] = BuildOperation(operation);
            }

            var document = new JObject
            {
                ["swagger"] = "2.0",
                ["info"] = new JObject { ["version"] = _docsConfig.Version, ["title"] = _docsConfig.Title },
                ["host"] = request.RequestUri.Authority,
                ["basePath"] = _httpConfig.VirtualPathRoot,
                ["paths"] = paths
            };

            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new StringContent(document.ToString(), Encoding.UTF8, "application/json")
            });
        }

        private static JObject BuildOperation(SwaggerOperation operation)
        {
            var parameters = new JArray();
            foreach (var parameter in operation.Description.ParameterDescriptions)
            {
                var type = parameter.ParameterDescriptor.ParameterType;
                var item = new JObject { ["name"] = parameter.Name };
                if (parameter.Source == ApiParameterSource.FromBody)
                {
                    item["in"] = "body";
                    item["required"] = true;
                    item["schema"] = Schema(type);
                }
                else
                {
                    bool inPath = operation.Path.Contains("{" + parameter.Name + "}");
                    item["in"] = inPath ? "path" : "query";
                    item["required"] = inPath || !parameter.ParameterDescriptor.IsOptional;
                    item.Merge(Schema(type));
                }

                parameters.Add(item);
            }

            return new JObject
            {
                ["tags"] = new JArray(operation.Description.ActionDescriptor.ControllerDescriptor.ControllerName),
                ["parameters"] = parameters,
                ["responses"] = new JObject { ["200"] = new JObject { ["description"] = "OK" } }
            };
        }

        private static JObject Schema(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean:
                    return new JObject { ["type"] = "boolean" };
                case TypeCode.Int16:
                case TypeCode.Int32:
                    return new JObject { ["type"] = "integer", ["format"] = "int32" };
                case TypeCode.Int64:
                    return new JObject { ["type"] = "integer", ["format"] = "int64" };
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Single:
                    return new JObject { ["type"] = "number" };
                case TypeCode.DateTime:
                    return new JObject { ["type"] = "string", ["format"] = "date-time" };
                case TypeCode.String:
                    return new JObject { ["type"] = "string" };
                default:
                    // Classes and other complex types become a bare "object" with no properties
                    // here. Swashbuckle writes their properties under "definitions" and points to
                    // them with $ref.
                    return new JObject { ["type"] = "object" };
            }
        }
    }

    internal class SwaggerUiHandler : HttpMessageHandler
    {
        private readonly HttpConfiguration _httpConfig;
        private readonly SwaggerDocsConfig _docsConfig;
        private readonly SwaggerUiConfig _uiConfig;

        public SwaggerUiHandler(HttpConfiguration httpConfig, SwaggerDocsConfig docsConfig, SwaggerUiConfig uiConfig)
        {
            _httpConfig = httpConfig;
            _docsConfig = docsConfig;
            _uiConfig = uiConfig;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var assetPath = request.GetRouteData().Values["assetPath"] as string;
            // Only "index" is answered, and every other asset path gets 404. Swashbuckle serves
            // the swagger-ui pages, scripts and styles for any path under swagger/ui.
            if (!string.Equals(assetPath, "index", StringComparison.OrdinalIgnoreCase))
            {
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.NotFound));
            }

            string title = WebUtility.HtmlEncode(_uiConfig.Title);
            var html = new StringBuilder();
            html.Append("<!DOCTYPE html>\n<html>\n<head><meta charset=\"utf-8\"><title>").Append(title).Append("</title></head>\n<body>\n");
            html.Append("<h1>").Append(title).Append("</h1>\n");
            html.Append("<p><a href=\"../docs/").Append(WebUtility.HtmlEncode(_docsConfig.Version)).Append("\">Swagger document</a></p>\n<ul>\n");
            foreach (var operation in _docsConfig.Operations(_httpConfig))
            {
                html.Append("<li><b>").Append(operation.Method.ToUpperInvariant()).Append("</b> ")
                    .Append(WebUtility.HtmlEncode(operation.Path)).Append("</li>\n");
            }
            html.Append("</ul>\n</body>\n</html>\n");

            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new StringContent(html.ToString(), Encoding.UTF8, "text/html")
            });
        }
    }
}
