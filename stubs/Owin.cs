// Stand-in for Owin, Microsoft.Owin, Microsoft.Owin.Security, Microsoft.Owin.Security.Cookies and
// Microsoft.Owin.Host.SystemWeb (not served here): a per-request OWIN context over System.Web's
// HttpContext, the authentication cookie, and an HttpModule that builds the pipeline once from the
// [assembly: OwinStartup] class and runs it on each request.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Security;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Cookies;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Owin;

namespace Owin
{
    public interface IAppBuilder
    {
        /// <summary>
        /// Adds a middleware: a Func&lt;IOwinContext, Func&lt;Task&gt;, Task&gt; that calls the next
        /// one, or ends the request by not calling it.
        /// </summary>
        IAppBuilder Use(object middleware, params object[] args);
    }
}

namespace Microsoft.Owin
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class OwinStartupAttribute : Attribute
    {
        public OwinStartupAttribute(Type startupType, string methodName = "Configuration")
        {
            StartupType = startupType;
            MethodName = methodName;
        }

        public Type StartupType { get; }
        public string MethodName { get; }
    }

    public struct PathString
    {
        public PathString(string value)
        {
            Value = value;
        }

        public string Value { get; }
        public bool HasValue => !string.IsNullOrEmpty(Value);
        public bool Equals(string path) => string.Equals(Value, path, StringComparison.OrdinalIgnoreCase);
    }

    public interface IOwinContext
    {
        IOwinRequest Request { get; }
        IAuthenticationManager Authentication { get; }
        T Get<T>(string key);
        IOwinContext Set<T>(string key, T value);
    }

    public interface IOwinRequest
    {
        IOwinContext Context { get; }
        Uri Uri { get; }
    }

    /// <summary>
    /// One object serves as the context, its request and its authentication manager.
    /// </summary>
    public class OwinContext : IOwinContext, IOwinRequest, IAuthenticationManager
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public OwinContext(HttpContext httpContext)
        {
            HttpContext = httpContext;
        }

        public HttpContext HttpContext { get; }
        public IOwinRequest Request => this;
        public IAuthenticationManager Authentication => this;
        public IOwinContext Context => this;
        public Uri Uri => HttpContext.Request.Url;

        public T Get<T>(string key) => _values.TryGetValue(key, out var value) ? (T)value : default(T);

        public IOwinContext Set<T>(string key, T value)
        {
            _values[key] = value;
            return this;
        }

        /// <summary>
        /// What the authentication middlewares do with a sign-in beyond this request.
        /// </summary>
        internal event Action<AuthenticationProperties, ClaimsIdentity[]> SignedIn;

        public void SignIn(params ClaimsIdentity[] identities) => SignIn(new AuthenticationProperties(), identities);

        /// <summary>
        /// The signed-in identities become the request's user.
        /// </summary>
        public void SignIn(AuthenticationProperties properties, params ClaimsIdentity[] identities)
        {
            HttpContext.User = new ClaimsPrincipal(identities);
            SignedIn?.Invoke(properties, identities);
        }
    }
}

namespace Microsoft.Owin.Security
{
    public interface IAuthenticationManager
    {
        void SignIn(params ClaimsIdentity[] identities);
        void SignIn(AuthenticationProperties properties, params ClaimsIdentity[] identities);
    }

    public class AuthenticationProperties
    {
        public AuthenticationProperties() : this(null)
        {
        }

        public AuthenticationProperties(IDictionary<string, string> dictionary)
        {
            Dictionary = dictionary ?? new Dictionary<string, string>();
        }

        public IDictionary<string, string> Dictionary { get; }

        public bool IsPersistent { get; set; }
    }

    /// <summary>
    /// Identities and their expiry, protected with the machine key so that a client can neither read
    /// nor alter them: the authentication cookie and the bearer token.
    /// </summary>
    internal static class TicketProtector
    {
        public static string Protect(IEnumerable<ClaimsIdentity> identities, DateTime expiresUtc, string purpose)
        {
            var ticket = new
            {
                expires = expiresUtc.Ticks,
                identities = identities.Select(i => new { type = i.AuthenticationType, claims = i.Claims.Select(c => new[] { c.Type, c.Value }) })
            };
            return HttpServerUtility.UrlTokenEncode(MachineKey.Protect(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(ticket)), purpose));
        }

        /// <summary>
        /// The user that the value holds; null when it is altered, expired or unreadable.
        /// </summary>
        public static ClaimsPrincipal Unprotect(string value, string purpose)
        {
            try
            {
                var ticket = JObject.Parse(Encoding.UTF8.GetString(MachineKey.Unprotect(HttpServerUtility.UrlTokenDecode(value), purpose)));
                if ((long)ticket["expires"] <= DateTime.UtcNow.Ticks)
                    return null;
                return new ClaimsPrincipal(ticket["identities"].Select(i =>
                    new ClaimsIdentity(i["claims"].Select(c => new Claim((string)c[0], (string)c[1])), (string)i["type"])));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    public class AuthenticationTicket
    {
        public AuthenticationTicket(ClaimsIdentity identity, AuthenticationProperties properties)
        {
            Identity = identity;
            Properties = properties;
        }

        public ClaimsIdentity Identity { get; }
        public AuthenticationProperties Properties { get; }
    }
}

namespace Microsoft.Owin.Security.Cookies
{
    public class CookieAuthenticationOptions
    {
    }
}

namespace Owin
{
    public static class CookieAuthenticationExtensions
    {
        private const string CookieName = ".AspNet.Cookies";
        private static readonly TimeSpan Lifetime = TimeSpan.FromDays(14);

        /// <summary>
        /// A sign-in is written to the authentication cookie, and a request carrying that cookie
        /// has its identities as the user.
        /// </summary>
        public static IAppBuilder UseCookieAuthentication(this IAppBuilder app, CookieAuthenticationOptions options)
            => app.Use(new Func<IOwinContext, Func<Task>, Task>((context, next) =>
            {
                var http = ((OwinContext)context).HttpContext;
                var cookie = http.Request.Cookies[CookieName];
                var user = cookie == null ? null : TicketProtector.Unprotect(cookie.Value, CookieName);
                if (user != null)
                    http.User = user;
                ((OwinContext)context).SignedIn += (properties, identities) =>
                {
                    // A persistent sign-in outlives the browser session until the ticket expires.
                    var expires = DateTime.UtcNow + Lifetime;
                    var signIn = new HttpCookie(CookieName, TicketProtector.Protect(identities, expires, CookieName)) { HttpOnly = true };
                    if (properties.IsPersistent)
                        signIn.Expires = expires;
                    http.Response.Cookies.Add(signIn);
                };
                return next();
            }));
    }
}

namespace Microsoft.Owin.Host.SystemWeb
{
    using Middleware = Func<IOwinContext, Func<Task>, Task>;

    /// <summary>
    /// Registered in Web.config. What <see cref="PerRequest"/> makes ends with the request.
    /// </summary>
    public class OwinHttpModule : IHttpModule
    {
        private static readonly object Lock = new object();
        private static List<Middleware> _pipeline;

        public void Init(HttpApplication application)
        {
            application.PostAuthenticateRequest += (sender, e) =>
            {
                if (Run(application.Context))
                    application.CompleteRequest();
            };
            application.EndRequest += (sender, e) =>
            {
                foreach (var disposable in Disposables(application.Context))
                    disposable.Dispose();
            };
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// The request's T under this key, made on first use and disposed when the request ends.
        /// </summary>
        public static T PerRequest<T>(HttpContext httpContext, object key, Func<T> create) where T : class, IDisposable
        {
            var value = httpContext.Items[key] as T;
            if (value == null)
            {
                httpContext.Items[key] = value = create();
                Disposables(httpContext).Add(value);
            }
            return value;
        }

        private static List<IDisposable> Disposables(HttpContext httpContext)
        {
            var list = httpContext.Items[typeof(OwinHttpModule)] as List<IDisposable>;
            if (list == null)
                httpContext.Items[typeof(OwinHttpModule)] = list = new List<IDisposable>();
            return list;
        }

        /// <summary>
        /// Runs the pipeline for this request; true when a middleware answered it.
        /// </summary>
        public static bool Run(HttpContext httpContext)
        {
            lock (Lock)
            {
                if (_pipeline == null)
                    _pipeline = Build();
            }
            // Under Mono an anonymous request has no user.
            if (httpContext.User == null)
                httpContext.User = new ClaimsPrincipal(new ClaimsIdentity());

            var context = httpContext.GetOwinContext();
            var reachedEnd = false;
            Func<Task> next = () =>
            {
                reachedEnd = true;
                return Task.FromResult(0);
            };
            for (var i = _pipeline.Count - 1; i >= 0; i--)
            {
                var middleware = _pipeline[i];
                var following = next;
                next = () => middleware(context, following);
            }
            next().GetAwaiter().GetResult();
            return !reachedEnd;
        }

        private static List<Middleware> Build()
        {
            var builder = new AppBuilder();
            foreach (var startup in AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetCustomAttributes<OwinStartupAttribute>()))
                startup.StartupType.GetMethod(startup.MethodName).Invoke(Activator.CreateInstance(startup.StartupType), new object[] { builder });
            return builder.Middlewares;
        }

        private class AppBuilder : IAppBuilder
        {
            public List<Middleware> Middlewares { get; } = new List<Middleware>();

            public IAppBuilder Use(object middleware, params object[] args)
            {
                Middlewares.Add((Middleware)middleware);
                return this;
            }
        }
    }
}

namespace System.Web
{
    public static class HttpContextExtensions
    {
        /// <summary>
        /// The OWIN context of this request, made on first use.
        /// </summary>
        public static IOwinContext GetOwinContext(this HttpContext httpContext)
        {
            var context = httpContext.Items[typeof(IOwinContext)] as IOwinContext;
            if (context == null)
                httpContext.Items[typeof(IOwinContext)] = context = new OwinContext(httpContext);
            return context;
        }
    }
}
