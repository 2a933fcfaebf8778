/*
 * OWIN OAuth server provider for the resource-owner password grant. GrantResourceOwnerCredentials
 * checks name and password through the ApplicationUserManager from MVC's resolver, then issues a
 * bearer ticket and signs the same user in with a cookie identity. TokenEndpoint copies the
 * ticket's properties, here the user name, into the token response; ValidateClientAuthentication
 * accepts requests with no client ID; ValidateClientRedirectUri accepts only the public client
 * redirecting to the site root.
 */
using Microsoft.AspNet.Identity;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.OAuth;
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;
using System.Web.Mvc;
using Web.Framework.Common.Domain.Identity;
using Web.Framework.Common.Infrastructure.Configuration;

namespace Web.Framework.Common.Infrastructure.Providers
{
    public class ApplicationOAuthProvider : OAuthAuthorizationServerProvider
    {
        /// <summary>
        /// The one client ID whose redirect to the site root is accepted; the constructor requires
        /// it to be non-null.
        /// </summary>
        private readonly string _publicClientId;

        public ApplicationOAuthProvider(string publicClientId)
        {
            if (publicClientId == null)
            {
                throw new ArgumentNullException("publicClientId");
            }

            _publicClientId = publicClientId;
        }

        public override async Task GrantResourceOwnerCredentials(OAuthGrantResourceOwnerCredentialsContext context)
        {
            // Resolved per call from MVC's resolver, which in this program reads it from the
            // current request's OWIN context.
            ApplicationUserManager userManager = DependencyResolver.Current.GetService<ApplicationUserManager>();

            Users user = await userManager.FindByNameAsync(context.UserName);
            // As at login, a locked-out user gets no token and a wrong password counts towards
            // lockout.
            if (user != null)
            {
                if (await userManager.IsLockedOutAsync(user.Id))
                    user = null;
                else if (!await userManager.CheckPasswordAsync(user, context.Password))
                {
                    await userManager.AccessFailedAsync(user.Id);
                    user = null;
                }
                else
                    await userManager.ResetAccessFailedCountAsync(user.Id);
            }

            // Unknown name, lockout and wrong password all give the same error, so the response
            // does not tell which one was the cause.
            if (user == null)
            {
                context.SetError("invalid_grant", "The user name or password is incorrect.");
                return;
            }

            // The same user gets two identities: the Bearer one goes into the token ticket, the
            // Cookies one into the cookie sign-in.
            ClaimsIdentity oAuthIdentity = await GenerateUserIdentityAsync(userManager, "Bearer", user);

            ClaimsIdentity cookiesIdentity = await GenerateUserIdentityAsync(userManager, "Cookies", user);

            // The userName entry made here is what TokenEndpoint later adds to the token response.
            AuthenticationProperties properties = CreateProperties(user.UserName);
            AuthenticationTicket ticket = new AuthenticationTicket(oAuthIdentity, properties);
            // Validating the ticket lets the middleware issue the access token from it.
            context.Validated(ticket);
            context.Request.Context.Authentication.SignIn(cookiesIdentity);
        }

        public async Task<ClaimsIdentity> GenerateUserIdentityAsync(ApplicationUserManager manager, string authenticationType, Users user)
        {
            return await manager.CreateIdentityAsync(user, authenticationType);
        }

        public override Task TokenEndpoint(OAuthTokenEndpointContext context)
        {
            foreach (KeyValuePair<string, string> property in context.Properties.Dictionary)
            {
                // Example: a ticket from CreateProperties adds a userName field beside the access
                // token in the response.
                context.AdditionalResponseParameters.Add(property.Key, property.Value);
            }

            return Task.FromResult<object>(null);
        }

        public override Task ValidateClientAuthentication(OAuthValidateClientAuthenticationContext context)
        {
            // Resource owner password credentials does not provide a client ID.
            if (context.ClientId == null)
            {
                // A request that does carry a client ID is not validated, so the middleware
                // refuses it.
                context.Validated();
            }

            return Task.FromResult<object>(null);
        }

        public override Task ValidateClientRedirectUri(OAuthValidateClientRedirectUriContext context)
        {
            if (context.ClientId == _publicClientId)
            {
                // Resolving "/" against the request URI keeps only scheme, host and port, so the
                // redirect must equal the site root exactly, trailing slash included.
                Uri expectedRootUri = new Uri(context.Request.Uri, "/");

                if (expectedRootUri.AbsoluteUri == context.RedirectUri)
                {
                    context.Validated();
                }
            }

            return Task.FromResult<object>(null);
        }

        public static AuthenticationProperties CreateProperties(string userName)
        {
            IDictionary<string, string> data = new Dictionary<string, string>
            {
                { "userName", userName }
            };
            return new AuthenticationProperties(data);
        }
    }
}
