/*
 * Registers Web API routing and formatters, then Swagger, at start-up, and redirects requests for
 * the site root or a bare swagger path to the Swagger UI page.
 */
using System;
using System.Web;
using System.Web.Http;

namespace Vech_API
{
    public class WebApiApplication : HttpApplication
    {
        protected void Application_Start()
        {
            GlobalConfiguration.Configure(WebApiConfig.Register);
            SwaggerConfig.Register(GlobalConfiguration.Configuration);
        }

        protected void Application_BeginRequest(Object sender, EventArgs e)
        {
            var path = (Request.Url.AbsolutePath ?? string.Empty).Trim('/').ToLowerInvariant();
            // Case is ignored and slashes are trimmed, so "/Swagger/" matches but
            // "/swagger/ui/index" does not, which avoids a redirect loop.
            if (string.IsNullOrWhiteSpace(path) || path == "swagger")
            {
                Response.Redirect("~/swagger/ui/index", false);
                Context.ApplicationInstance.CompleteRequest();
            }
        }
    }
}
