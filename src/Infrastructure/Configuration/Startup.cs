/*
 * Sets up authentication in the OWIN pipeline, where middleware runs in the order it is added.
 * Each request first gets its ModelDb and managers, stored in the OWIN context for later
 * middleware and code to fetch.
 */
using System;
using Microsoft.Owin;
using Microsoft.Owin.Security.Cookies;
using Microsoft.Owin.Security.OAuth;
using Owin;
using Web.Framework.Common.Domain.Builders;
using Web.Framework.Common.Infrastructure.Providers;
using Web.Framework.Common.Infrastructure.Security;

[assembly: OwinStartup(typeof(Web.Framework.Common.Infrastructure.Configuration.Startup), "Configure")]

namespace Web.Framework.Common.Infrastructure.Configuration
{
    /// <summary>
    /// The OWIN startup: per-request context and managers, the sign-in cookie, then the OAuth
    /// authorization server with bearer authentication.
    /// </summary>
    public class Startup : IMiddlewareBuilder
    {
        public void Configure(IAppBuilder app)
        {
            // Order matters: the user manager's Create fetches this ModelDb from the context, and
            // the sign-in manager's Create fetches the user manager.
            app.CreatePerOwinContext(ModelDb.Create);
            app.CreatePerOwinContext<ApplicationUserManager>(ApplicationUserManager.Create);
            app.CreatePerOwinContext<ApplicationSignInManager>(ApplicationSignInManager.Create);

            app.UseCookieAuthentication(new CookieAuthenticationOptions());
            // Bearer tokens issued at /Token expire after 14 days.
            app.UseOAuthBearerTokens(new OAuthAuthorizationServerOptions
            {
                TokenEndpointPath = new PathString("/Token"),
                Provider = new ApplicationOAuthProvider("self"),
                AuthorizeEndpointPath = new PathString("/Authorize"),
                AccessTokenExpireTimeSpan = TimeSpan.FromDays(14),
                AllowInsecureHttp = true
            });
        }
    }
}
