// Stand-in for Microsoft.Owin.Security.OAuth (not served here): the authorization server's token
// endpoint (password grant) and authorize endpoint, every decision taken by the provider, and bearer
// authentication with the tokens it issues.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.OAuth;
using Newtonsoft.Json;

namespace Microsoft.Owin.Security.OAuth
{
    public class OAuthAuthorizationServerOptions
    {
        public PathString TokenEndpointPath { get; set; }
        public PathString AuthorizeEndpointPath { get; set; }
        public OAuthAuthorizationServerProvider Provider { get; set; }
        public TimeSpan AccessTokenExpireTimeSpan { get; set; } = TimeSpan.FromMinutes(20);
        public bool AllowInsecureHttp { get; set; }
    }

    public class OAuthAuthorizationServerProvider
    {
        public virtual Task ValidateClientAuthentication(OAuthValidateClientAuthenticationContext context) => Task.FromResult(0);
        public virtual Task ValidateClientRedirectUri(OAuthValidateClientRedirectUriContext context) => Task.FromResult(0);
        public virtual Task GrantResourceOwnerCredentials(OAuthGrantResourceOwnerCredentialsContext context) => Task.FromResult(0);
        public virtual Task TokenEndpoint(OAuthTokenEndpointContext context) => Task.FromResult(0);
    }

    public abstract class BaseValidatingContext
    {
        protected BaseValidatingContext(IOwinContext context)
        {
            Request = context.Request;
        }

        public IOwinRequest Request { get; }
        public bool IsValidated { get; private set; }
        public string Error { get; private set; }
        public string ErrorDescription { get; private set; }

        /// <summary>
        /// In this stub, calling Validated() after SetError returns false and keeps the error. In
        /// Katana, Validated() marks the context validated and clears any earlier error.
        /// </summary>
        public virtual bool Validated() => IsValidated = Error == null;

        public void SetError(string error, string errorDescription = null)
        {
            Error = error;
            ErrorDescription = errorDescription;
            IsValidated = false;
        }
    }

    public class OAuthValidateClientAuthenticationContext : BaseValidatingContext
    {
        public OAuthValidateClientAuthenticationContext(IOwinContext context, string clientId) : base(context)
        {
            ClientId = clientId;
        }

        public string ClientId { get; }
    }

    public class OAuthValidateClientRedirectUriContext : OAuthValidateClientAuthenticationContext
    {
        public OAuthValidateClientRedirectUriContext(IOwinContext context, string clientId, string redirectUri) : base(context, clientId)
        {
            RedirectUri = redirectUri;
        }

        public string RedirectUri { get; }
    }

    public class OAuthGrantResourceOwnerCredentialsContext : BaseValidatingContext
    {
        public OAuthGrantResourceOwnerCredentialsContext(IOwinContext context, string userName, string password) : base(context)
        {
            UserName = userName;
            Password = password;
        }

        public string UserName { get; }
        public string Password { get; }
        public AuthenticationTicket Ticket { get; private set; }

        public bool Validated(AuthenticationTicket ticket)
        {
            Ticket = ticket;
            return Validated();
        }
    }

    public class OAuthTokenEndpointContext
    {
        public OAuthTokenEndpointContext(AuthenticationTicket ticket)
        {
            Identity = ticket.Identity;
            Properties = ticket.Properties;
        }

        public System.Security.Claims.ClaimsIdentity Identity { get; }
        public AuthenticationProperties Properties { get; }
        public IDictionary<string, object> AdditionalResponseParameters { get; } = new Dictionary<string, object>();
    }
}

namespace Owin
{
    public static class OAuthAuthorizationServerExtensions
    {
        private const string Bearer = "Bearer";

        /// <summary>
        /// The authorization server, then bearer authentication: a request with
        /// "Authorization: Bearer access_token" has the token's identity as its user.
        /// </summary>
        public static IAppBuilder UseOAuthBearerTokens(this IAppBuilder app, OAuthAuthorizationServerOptions options)
            => app.UseOAuthAuthorizationServer(options).Use(new Func<IOwinContext, Func<Task>, Task>((context, next) =>
            {
                var http = ((OwinContext)context).HttpContext;
                var authorization = http.Request.Headers["Authorization"];
                var user = authorization != null && authorization.StartsWith(Bearer + " ", StringComparison.OrdinalIgnoreCase)
                    ? TicketProtector.Unprotect(authorization.Substring(Bearer.Length + 1).Trim(), Bearer) : null;
                if (user != null)
                    http.User = user;
                return next();
            }));

        public static IAppBuilder UseOAuthAuthorizationServer(this IAppBuilder app, OAuthAuthorizationServerOptions options)
            => app.Use(new Func<IOwinContext, Func<Task>, Task>((context, next) => Invoke(options, (OwinContext)context, next)));

        private static async Task Invoke(OAuthAuthorizationServerOptions options, OwinContext context, Func<Task> next)
        {
            var request = context.HttpContext.Request;
            if (!options.AllowInsecureHttp && !request.IsSecureConnection)
            {
                await next();
            }
            else if (options.TokenEndpointPath.Equals(request.Path))
            {
                await Token(options, context);
            }
            else if (options.AuthorizeEndpointPath.HasValue && options.AuthorizeEndpointPath.Equals(request.Path))
            {
                // Only the redirect URI is checked here. Katana also validates response_type and
                // the rest of the request through ValidateAuthorizeRequest before the provider's
                // AuthorizeEndpoint runs.
                var redirect = new OAuthValidateClientRedirectUriContext(context, request.QueryString["client_id"], request.QueryString["redirect_uri"]);
                await options.Provider.ValidateClientRedirectUri(redirect);
                if (redirect.IsValidated)
                    await next(); // the application's own page goes on with the authorization
                else
                    Write(context, 400, Error(redirect.Error ?? "invalid_request", redirect.ErrorDescription));
            }
            else
            {
                await next();
            }
        }

        private static async Task Token(OAuthAuthorizationServerOptions options, OwinContext context)
        {
            if (context.HttpContext.Request.HttpMethod != "POST")
            {
                Write(context, 400, Error("invalid_request"));
                return;
            }
            // Read as sent, as OWIN reads the body: a password may hold any character.
            var form = context.HttpContext.Request.Unvalidated.Form;
            var client = new OAuthValidateClientAuthenticationContext(context, form["client_id"]);
            await options.Provider.ValidateClientAuthentication(client);
            if (!client.IsValidated)
            {
                Write(context, 400, Error(client.Error ?? "invalid_client", client.ErrorDescription));
                return;
            }
            // Only the password grant is served. Katana's server also handles authorization_code,
            // refresh_token, client_credentials and custom grants through further provider
            // methods.
            if (form["grant_type"] != "password")
            {
                Write(context, 400, Error("unsupported_grant_type"));
                return;
            }
            var grant = new OAuthGrantResourceOwnerCredentialsContext(context, form["username"], form["password"]);
            await options.Provider.GrantResourceOwnerCredentials(grant);
            if (!grant.IsValidated)
            {
                Write(context, 400, Error(grant.Error ?? "invalid_grant", grant.ErrorDescription));
                return;
            }
            var tokenContext = new OAuthTokenEndpointContext(grant.Ticket);
            await options.Provider.TokenEndpoint(tokenContext);
            var response = new Dictionary<string, object>
            {
                ["access_token"] = TicketProtector.Protect(new[] { tokenContext.Identity }, DateTime.UtcNow + options.AccessTokenExpireTimeSpan, Bearer),
                ["token_type"] = "bearer",
                ["expires_in"] = (long)options.AccessTokenExpireTimeSpan.TotalSeconds
            };
            foreach (var parameter in tokenContext.AdditionalResponseParameters)
                response[parameter.Key] = parameter.Value;
            Write(context, 200, response);
        }

        private static Dictionary<string, object> Error(string error, string description = null)
        {
            var body = new Dictionary<string, object> { ["error"] = error };
            if (description != null)
                body["error_description"] = description;
            return body;
        }

        private static void Write(OwinContext context, int status, Dictionary<string, object> body)
        {
            var response = context.HttpContext.Response;
            response.StatusCode = status;
            response.ContentType = "application/json";
            response.Cache.SetCacheability(HttpCacheability.NoCache);
            response.Write(JsonConvert.SerializeObject(body));
        }
    }
}
