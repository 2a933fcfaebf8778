/*
 * Tests the data services against the shared migrated database: menu insert, update and soft
 * delete with audit user ids, the menu model factory, generic repositories for Module and
 * RolesInModule, the logs service, file upload and the home service. Each test first issues the
 * request that sets HttpContext.Current, then resolves services through TestHost.Resolve. Results
 * are checked both through the services and with raw SQL from TestHost.Query, which returns each
 * row as its columns joined by '|'.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Web;
using Microsoft.AspNet.Identity;
using Web.Framework.Common.Domain.Entity;
using Web.Framework.Common.Domain.Identity;
using Web.Framework.Common.Domain.Schema;
using Web.Framework.Common.Factories;
using Web.Framework.Common.Infrastructure.Services;
using Web.Framework.Common.Models;
using Xunit;

namespace Web.Framework.Tests
{
    public class ServiceTests
    {
        public ServiceTests()
        {
            TestHost.UseMigratedDatabase();
        }

        [Fact]
        public void MenusAreInsertedUpdatedAndSoftDeletedByTheSignedInUser()
        {
            // Signing in with replayed cookies gives the services a current user id to stamp into
            // CreatedBy and UpdatedBy.
            TestHost.Request("/Migration/Index", cookie: SecurityTests.SignIn(SecurityTests.Email, SecurityTests.Password));
            var userId = HttpContext.Current.User.Identity.GetUserId();
            Assert.NotNull(userId);
            var first = new Menus { Menu = "Home", ControllerName = "Migration", ActionName = "Index" };
            TestHost.Resolve<IMenuBuilderService>().Insert(first).Wait();
            // The child menu uses first.Id, so Insert must have set the Id on the object it was
            // given.
            TestHost.Resolve<IMenuBuilderService>().Insert(new Menus { Menu = "Logs", ParentMenuId = first.Id }).Wait();
            Assert.NotNull(first.Id);
            Assert.Equal(new[] { "Home", "Logs" }, TestHost.Resolve<IMenuBuilderService>().GetAllMenus().Select(m => m.Menu).OrderBy(m => m));

            var stored = TestHost.Resolve<IMenuBuilderService>().GetById(first.Id);
            Assert.Equal(userId, stored.CreatedBy);
            stored.Menu = "Start";
            // UpdatedBy is cleared before Update, so the next assertion shows that the service
            // itself sets it to the current user.
            stored.UpdatedBy = null;
            TestHost.Resolve<IMenuBuilderService>().Update(stored).Wait();
            var updated = TestHost.Resolve<IMenuBuilderService>().GetById(first.Id);
            Assert.Equal("Start", updated.Menu);
            Assert.Equal(userId, updated.UpdatedBy);

            var factory = TestHost.Resolve<IMenuBuilderModelFactory>();
            // With null, controllers are listed but there are no actions yet; icons come from the
            // fontawesome.json that TestHost copies into App_Data, and ParentMenu holds the two
            // menus inserted above.
            var empty = factory.PrepareMenuModelFactory(null);
            Assert.Contains("Migration", empty.Controllers);
            Assert.Empty(empty.Actions);
            Assert.Contains(empty.MenuIcons, i => i.FontName == "fa fa-home");
            Assert.Equal(2, empty.ParentMenu.Count);
            // For a menu on Migration, the actions are MigrationController's: only Index.
            var model = factory.PrepareMenuModelFactory(updated);
            Assert.Equal(new[] { "Index" }, model.Actions);
            Assert.Equal("Start", model.Menu);
            Assert.Contains(factory.PrepareListMenuModelFactory().ToList(), m => m.Id == first.Id && m.ControllerName == "Migration");
            Assert.Equal("Start", factory.PrepareCreateMenuModelFactory(model).Menu);
            Assert.True(factory.PrepareUpdateMenuModelFactory(model).UpdateOnUtc > DateTime.UtcNow.AddMinutes(-1));

            // Delete is soft: GetAllMenus drops the menu, but its row stays with Deleted read back
            // as 1.
            TestHost.Resolve<IMenuBuilderService>().Delete(first.Id).Wait();
            Assert.Equal(new[] { "Logs" }, TestHost.Resolve<IMenuBuilderService>().GetAllMenus().Select(m => m.Menu));
            Assert.Equal("Start|1", TestHost.Query("SELECT Menu, Deleted FROM Menus WHERE Id = @p0", first.Id).Single());
        }

        [Fact]
        public void ModulesAndTheirRoleLinksAreStoredInTheMigratedTables()
        {
            TestHost.Request("/Migration/Index");
            var module = TestHost.Resolve<IRepository<Module>>().Insert(new Module { ModuleName = "Sales", Controller = "Home", ViewAction = "Index" });
            // Single holds because the migrated UserRoles table contains only the Root role.
            var roleId = TestHost.Query("SELECT Id FROM UserRoles").Single();
            TestHost.Resolve<IRepository<RolesInModule>>().Insert(new RolesInModule { ModuleId = module.Id, RoleId = roleId, Look = true });

            Assert.Contains(TestHost.Resolve<IRepository<Module>>().GetAll().ToList(), m => m.Id == module.Id && m.ModuleName == "Sales");
            Assert.Contains(TestHost.Resolve<IRepository<RolesInModule>>().GetAll().ToList(), l => l.ModuleId == module.Id && l.RoleId == roleId && l.Look);
            Assert.Equal("Sales|Home", TestHost.Query("SELECT m.ModuleName, m.Controller FROM RolesInModule l JOIN Module m ON m.Id = l.ModuleId").Single());
        }

        [Fact]
        public void LogsCarryTheRouteAndMethodOfTheRequest()
        {
            // The Logs table is shared, so rows that existed before are counted and skipped below;
            // this relies on new rows coming back after the old ones.
            var since = TestHost.Query("SELECT Id FROM Logs").Count;
            TestHost.Request("/Migration/Index", "POST");
            var logs = TestHost.Resolve<ILogsService>();
            logs.Insert(new Logs { Errors = "inserted", Method = "POST" });
            // LogError() with no argument logs the error on the current context by its message,
            // and LogError(text) logs the text. All three rows, including the inserted one, must
            // carry the current request's controller, action and method.
            HttpContext.Current.AddError(new InvalidOperationException("server error"));
            logs.LogError();
            logs.LogError("by message");

            Assert.Equal(new[] { "Migration|Index|POST|by message", "Migration|Index|POST|inserted", "Migration|Index|POST|server error" },
                TestHost.Query("SELECT Controller, Action, Method, Errors FROM Logs").Skip(since).OrderBy(l => l));
        }

        [Fact]
        public void UploadWritesTheFileAndHomeServiceWritesToDebug()
        {
            TestHost.Request("/Home/Upload", "POST");
            // The worker request maps paths under AppRoot, so the file lands in
            // AppRoot/App_Data/Images, and Upload returns that full path.
            var path = TestHost.Resolve<IFileUploadService>().Upload(new byte[] { 1, 2, 3 }, "a.png");
            Assert.Equal(Path.Combine(TestHost.AppRoot, "App_Data", "Images", "a.png"), path);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(path));

            var output = new StringWriter();
            // HomeService.Test writes through Debug, so a listener is attached only around the
            // call to capture the message into a string.
            var listener = new TextWriterTraceListener(output);
            Debug.Listeners.Add(listener);
            TestHost.Resolve<IHomeService>().Test("home message");
            Debug.Listeners.Remove(listener);
            Assert.Contains("home message", output.ToString());
        }
    }
}
