using System;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using Web.Framework.Common.Domain.Builders;
using Web.Framework.Common.Domain.Identity;

namespace Web.Framework.Common.Infrastructure.Configuration
{
    public class ApplicationUserManager : UserManager<Users, string>
    {
        public ApplicationUserManager(IUserStore<Users, string> store) : base(store)
        {
        }

        /// <summary>
        /// One manager per request, over the request's ModelDb.
        /// </summary>
        public static ApplicationUserManager Create(IdentityFactoryOptions<ApplicationUserManager> options, IOwinContext context)
        {
            // Five wrong passwords in a row lock a user with lockout on out for five minutes.
            return new ApplicationUserManager(new UserStores(context.Get<ModelDb>()))
            {
                MaxFailedAccessAttemptsBeforeLockout = 5,
                DefaultAccountLockoutTimeSpan = TimeSpan.FromMinutes(5)
            };
        }
    }
}
