// Stand-in for Microsoft.AspNet.Identity.Owin (not served here): per-request managers kept in the
// OWIN context, and the SignInManager's password sign-in.
using System;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using Microsoft.Owin.Security;

namespace Microsoft.AspNet.Identity.Owin
{
    public enum SignInStatus
    {
        Success,
        LockedOut,
        RequiresVerification,
        Failure
    }

    public class IdentityFactoryOptions<T> where T : IDisposable
    {
    }

    public static class OwinContextExtensions
    {
        public static T Get<T>(this IOwinContext context) => context.Get<T>(typeof(T).FullName);

        public static T GetUserManager<T>(this IOwinContext context) => context.Get<T>();
    }

    public class SignInManager<TUser, TKey> : IDisposable where TUser : class, IUser<TKey> where TKey : IEquatable<TKey>
    {
        public SignInManager(UserManager<TUser, TKey> userManager, IAuthenticationManager authenticationManager)
        {
            UserManager = userManager;
            AuthenticationManager = authenticationManager;
        }

        public string AuthenticationType { get; set; } = "ApplicationCookie";
        public UserManager<TUser, TKey> UserManager { get; set; }
        public IAuthenticationManager AuthenticationManager { get; set; }

        /// <summary>
        /// Signs the user in when the password matches and the user is not locked out. With
        /// shouldLockout a wrong password counts towards the user's lockout.
        /// </summary>
        public virtual async Task<SignInStatus> PasswordSignInAsync(string userName, string password, bool isPersistent, bool shouldLockout)
        {
            var user = await UserManager.FindByNameAsync(userName);
            if (user == null)
                return SignInStatus.Failure;
            if (await UserManager.IsLockedOutAsync(user.Id))
                return SignInStatus.LockedOut;
            if (await UserManager.CheckPasswordAsync(user, password))
            {
                await UserManager.ResetAccessFailedCountAsync(user.Id);
                // Signs in at once even when two-factor is on; the library answers
                // RequiresVerification for such users.
                AuthenticationManager.SignIn(new AuthenticationProperties { IsPersistent = isPersistent }, await UserManager.CreateIdentityAsync(user, AuthenticationType));
                return SignInStatus.Success;
            }
            if (shouldLockout)
            {
                await UserManager.AccessFailedAsync(user.Id);
                if (await UserManager.IsLockedOutAsync(user.Id))
                    return SignInStatus.LockedOut;
            }
            return SignInStatus.Failure;
        }

        public void Dispose()
        {
        }
    }
}

namespace Owin
{
    public static class AppBuilderExtensions
    {
        public static IAppBuilder CreatePerOwinContext<T>(this IAppBuilder app, Func<T> createCallback) where T : class, IDisposable
            => app.CreatePerOwinContext<T>((options, context) => createCallback());

        /// <summary>
        /// Makes one T per request and keeps it in the OWIN context.
        /// </summary>
        public static IAppBuilder CreatePerOwinContext<T>(this IAppBuilder app, Func<IdentityFactoryOptions<T>, IOwinContext, T> createCallback) where T : class, IDisposable
            => app.Use(new Func<IOwinContext, Func<Task>, Task>((context, next) =>
            {
                // The library disposes the object once the rest of the pipeline has run; this stub
                // never disposes it.
                context.Set(typeof(T).FullName, createCallback(new IdentityFactoryOptions<T>(), context));
                return next();
            }));
    }
}
