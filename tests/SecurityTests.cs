/*
 * Tests sign-in through SecurityService, the OWIN token and authorize endpoints, the role filter
 * and the role store, all against the shared migrated database, whose Email user belongs to the
 * Root role. Login runs each attempt in a fresh POST request, so HttpContext.Current afterwards
 * holds that attempt's principal and response cookies. SignIn turns those cookies into a Cookie
 * header that a later TestHost.Request replays; ServiceTests uses this as well. The endpoint tests
 * read the flushed JSON through TestHost.ResponseBody.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Newtonsoft.Json.Linq;
using Web.Framework.Common.Domain.Builders;
using Web.Framework.Common.Domain.Identity;
using Web.Framework.Common.Infrastructure.Configuration;
using Web.Framework.Common.Infrastructure.Extension;
using Web.Framework.Common.Infrastructure.Models;
using Web.Framework.Common.Infrastructure.Services;
using Web.Framework.Controllers;
using Xunit;

namespace Web.Framework.Tests
{
    public class SecurityTests
    {
        /// <summary>
        /// Credentials of the user that the migrated database holds in the Root role; they are
        /// public so that ServiceTests can sign in as the same user.
        /// </summary>
        public const string Email = "controller@seed.example", Password = "<DEFAULT_PASSWORD>";

        public SecurityTests()
        {
            // xUnit builds a new instance for each test, so every test here starts on the migrated
            // database even if an earlier test switched to a new file.
            TestHost.UseMigratedDatabase();
        }

        /// <summary>
        /// Signs in through SecurityService in a new request.
        /// </summary>
        public static SignInStatus Login(string email, string password, bool rememberMe = false)
        {
            TestHost.Request("/Migration/Index", "POST");
            // GetAwaiter().GetResult() blocks on the async login and rethrows its exception
            // directly instead of wrapping it in an AggregateException.
            return TestHost.Resolve<ISecurityService>().Login(new LoginModel { Email = email, Password = password, RememberMe = rememberMe }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Signs in as a browser does, and gives the cookies that its later requests send.
        /// </summary>
        public static string SignIn(string email, string password)
        {
            Assert.Equal(SignInStatus.Success, Login(email, password));
            var cookies = HttpContext.Current.Response.Cookies;
            // The cookies are joined as "name=value; name=value", the form of a Cookie request
            // header.
            return string.Join("; ", cookies.AllKeys.Select(name => name + "=" + cookies[name].Value));
        }

        [Fact]
        public void LoginSignsTheSeededUserIn()
        {
            Assert.Equal(SignInStatus.Success, Login(Email, Password));

            var user = HttpContext.Current.User;
            Assert.True(user.Identity.IsAuthenticated);
            Assert.Equal(Email, user.Identity.Name);
            Assert.True(user.IsInRole("Root"));
            var userService = TestHost.Resolve<IUserService>();
            Assert.Equal(user.Identity.GetUserId(), userService.GetUserId());
            Assert.Equal(Email, userService.GetById(userService.GetUserId()).UserName);
            Assert.Equal(Email, userService.GetByIdAsync(userService.GetUserId()).Result.Email);
            // Without RememberMe the auth cookie has no Expires (MinValue), so it is a session
            // cookie; with it, the expiry must fall in the minute before 14 days from now in UTC.
            Assert.Equal(DateTime.MinValue, HttpContext.Current.Response.Cookies[".AspNet.Cookies"].Expires);

            Assert.Equal(SignInStatus.Success, Login(Email, Password, rememberMe: true));
            var expires = HttpContext.Current.Response.Cookies[".AspNet.Cookies"].Expires;
            Assert.InRange(expires, DateTime.UtcNow.AddDays(14).AddMinutes(-1), DateTime.UtcNow.AddDays(14));
        }

        [Theory]
        [InlineData(Email, "wrong")]
        [InlineData("nobody@seed.example", Password)]
        public void LoginFailsForAWrongPasswordOrUnknownEmail(string email, string password)
        {
            // A wrong password and an unknown email give the same Failure, and the request stays
            // anonymous.
            Assert.Equal(SignInStatus.Failure, Login(email, password));
            Assert.False(HttpContext.Current.User.Identity.IsAuthenticated);
        }

        [Fact]
        public void FiveWrongPasswordsLockAUserWithLockoutOut()
        {
            TestHost.Request("/Migration/Index");
            // Only this user has lockout enabled, so the seeded user's failed attempts in other
            // tests do not lock it out.
            TestHost.Resolve<ApplicationUserManager>().Create(new Users { Id = "locked", UserName = "locked@seed.example", LockoutEnabled = true }, "locked password");

            // Five wrong passwords: the first four give Failure and the fifth already gives
            // LockedOut. After that even the right password is refused, both by Login and by the
            // token endpoint, which answers 400.
            Assert.Equal(new[] { SignInStatus.Failure, SignInStatus.Failure, SignInStatus.Failure, SignInStatus.Failure, SignInStatus.LockedOut },
                Enumerable.Range(0, 5).Select(i => Login("locked@seed.example", "wrong")).ToArray());
            Assert.Equal(SignInStatus.LockedOut, Login("locked@seed.example", "locked password"));
            Assert.Equal(400, TestHost.Request("/Token", "POST", "grant_type=password&username=locked@seed.example&password=locked password").Response.StatusCode);
        }

        [Fact]
        public void TokenEndpointIssuesABearerTokenThatSignsLaterRequestsIn()
        {
            var context = TestHost.Request("/Token", "POST", "grant_type=password&username=" + Email + "&password=" + Password);

            Assert.Equal(200, context.Response.StatusCode);
            var token = JObject.Parse(TestHost.ResponseBody);
            Assert.Equal("bearer", (string)token["token_type"]);
            Assert.Equal(Email, (string)token["userName"]);
            var accessToken = (string)token["access_token"];
            // The token comes back as an "Authorization: Bearer" header on a later request; the
            // principal rebuilt from it must be typed Bearer, be the same user, and be in Root.
            TestHost.Request("/Migration/Index", bearer: accessToken);
            Assert.Equal("Bearer", HttpContext.Current.User.Identity.AuthenticationType);
            Assert.Equal(Email, TestHost.Resolve<IUserService>().GetById(TestHost.Resolve<IUserService>().GetUserId()).UserName);
            Assert.True(HttpContext.Current.User.UserIsInRoles("Root"));

            // The character at index 20 is replaced with one that must differ ('A' becomes 'B',
            // anything else becomes 'A'), and the altered token must leave the request anonymous.
            var altered = accessToken.Substring(0, 20) + (accessToken[20] == 'A' ? 'B' : 'A') + accessToken.Substring(21);
            TestHost.Request("/Migration/Index", bearer: altered);
            Assert.False(HttpContext.Current.User.Identity.IsAuthenticated);
        }

        [Theory]
        [InlineData("grant_type=password&username=" + Email + "&password=wrong", "invalid_grant")]
        [InlineData("grant_type=password&username=" + Email + "&password=" + Password + "&client_id=self", "invalid_client")]
        public void TokenEndpointRefusesAWrongPasswordAndAClientId(string form, string error)
        {
            var context = TestHost.Request("/Token", "POST", form);

            Assert.Equal(400, context.Response.StatusCode);
            var body = JObject.Parse(TestHost.ResponseBody);
            Assert.Equal(error, (string)body["error"]);
            // Only the invalid_grant case has its error_description checked.
            if (error == "invalid_grant")
                Assert.Equal("The user name or password is incorrect.", (string)body["error_description"]);
        }

        [Theory]
        [InlineData("http://elsewhere.example/", 400)]
        [InlineData("http://localhost/", 200)]
        public void AuthorizeEndpointTakesOnlyTheApplicationsOwnRedirect(string redirectUri, int status)
        {
            // The redirect URI is URL-encoded into the query; only one on the application's own
            // host (localhost) is accepted with 200, and any other host gets 400.
            var context = TestHost.Request("/Authorize?client_id=self&redirect_uri=" + HttpUtility.UrlEncode(redirectUri));

            Assert.Equal(status, context.Response.StatusCode);
        }

        [Fact]
        public void RoleFilterLetsAnEarlierSignInOfRootThroughAndRedirectsOthers()
        {
            // The cookie from one request is replayed on a new one, so the filter sees a principal
            // rebuilt from the cookie, not the one that the login set.
            TestHost.Request("/Migration/Index", cookie: SignIn(Email, Password));
            Assert.Null(Authorize());
            Assert.True(HttpContext.Current.User.UserIsInRoles("Root"));

            // This user has no role, so they authenticate but must fail the Root check.
            TestHost.Resolve<ApplicationUserManager>().Create(new Users { Id = "plain", UserName = "plain@seed.example" }, "plain password");
            TestHost.Request("/Migration/Index", cookie: SignIn("plain@seed.example", "plain password"));
            Assert.True(HttpContext.Current.User.Identity.IsAuthenticated);
            // For an authenticated user outside the role, the filter sets a redirect whose
            // "security" route value is "unauthorized".
            var redirect = Assert.IsType<RedirectToRouteResult>(Authorize());
            Assert.Equal("unauthorized", redirect.RouteValues["security"]);
            Assert.False(HttpContext.Current.User.UserIsInRoles("Root"));
        }

        /// <summary>
        /// Builds the authorization context MVC would build for MigrationController.Index from the
        /// current request and runs the filter with UserRoles "Root"; a null Result means the
        /// request was let through.
        /// </summary>
        private static ActionResult Authorize()
        {
            var http = new HttpContextWrapper(HttpContext.Current);
            var controller = new ControllerContext(http, http.Request.RequestContext.RouteData, TestHost.Resolve<MigrationController>());
            var action = new ReflectedActionDescriptor(typeof(MigrationController).GetMethod("Index"), "Index", new ReflectedControllerDescriptor(typeof(MigrationController)));
            var context = new AuthorizationContext(controller, action);
            new OnUserAuthorizationAttribute { UserRoles = "Root" }.OnAuthorization(context);
            return context.Result;
        }

        [Fact]
        public void RoleStoreCreatesFindsUpdatesAndDeletesRoles()
        {
            using (var store = new RoleStores(new ModelDb()))
            {
                store.CreateAsync(new UserRoles { Id = "editor", Name = "Editor" }).Wait();
                Assert.Equal("Editor", store.FindByIdAsync("editor").Result.Name);
                var role = store.FindByNameAsync("Editor").Result;
                role.Description = "Edits menus";
                store.UpdateAsync(role).Wait();
                // Root comes from the migrated seed, and Editor is the role just created.
                Assert.Equal(new[] { "Editor", "Root" }, store.Roles.Select(r => r.Name).OrderBy(n => n).ToArray());
                store.DeleteAsync(role).Wait();
                Assert.Null(store.FindByNameAsync("Editor").Result);
            }
            // A new ModelDb shows the delete reached the database, and it leaves the shared roles
            // as other tests expect: Root alone.
            using (var store = new RoleStores(new ModelDb()))
                Assert.Equal("Root", store.Roles.Single().Name);
        }
    }
}
