using System.Web.Mvc;
using Web.Framework.Common.Infrastructure.Configuration;
using Web.Framework.Controllers;
using Xunit;

namespace Web.Framework.Tests
{
    public class StartTests
    {
        [Fact]
        public void MigrationScreenComesFromTheContainersController()
        {
            TestHost.NewDatabase();
            var context = TestHost.Request("/Migration");

            var route = context.Request.RequestContext.RouteData;
            Assert.Equal("Migration", route.Values["controller"]);
            Assert.Equal("Index", route.Values["action"]);
            // MVC's controller activator asks the resolver that EnableMvc set.
            var view = Assert.IsType<ViewResult>(TestHost.Resolve<MigrationController>().Index());
            Assert.Equal("", view.ViewName);

            // The host makes more application instances for concurrent requests; they share the resolver.
            var resolver = DependencyResolver.Current;
            new GlobalConfig();
            Assert.Same(resolver, DependencyResolver.Current);
        }
    }
}
