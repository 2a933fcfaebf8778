/*
 * Signs a user in with email and password through the ASP.NET Identity sign-in manager given by
 * the container, and returns the SignInStatus for the caller to act on.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Web.Framework.Common.Domain.Identity;
using Web.Framework.Common.Infrastructure.Configuration;
using Web.Framework.Common.Infrastructure.Security;

namespace Web.Framework.Common.Infrastructure.Services
{
    public class SecurityService : ISecurityService
    {
        private readonly ApplicationSignInManager _signInManager;
        /// <summary>
        /// The manager is the one registered per scope from the request's OWIN context.
        /// </summary>
        public SecurityService(ApplicationSignInManager signInManager)
        {
            _signInManager = signInManager;
        }

        public async Task<SignInStatus> Login(Models.LoginModel item)
        {
            // The final true counts failed attempts towards lockout. A null RememberMe counts as
            // false.
            return await _signInManager.PasswordSignInAsync(item.Email, item.Password, item.RememberMe.GetValueOrDefault(), true);
        }
    }
}
