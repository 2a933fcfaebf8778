/*
 * Exercises small framework pieces one group per test: the MVC controller factory and dependency
 * resolver, the Autofac and LightInject registrars, route-based sidebar helpers and string
 * helpers, settings extensions for FluentMigrator, DevExpress and Entity Framework, and the
 * ToModel mapping extensions. Tests that read route data or the OWIN context first call
 * TestHost.Request so that HttpContext.Current exists. Tests that resolve data services also call
 * TestHost.UseMigratedDatabase first. Apart from that, the tests share nothing but TestHost's
 * static application.
 */
using System;
using System.ComponentModel;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Autofac;
using DevExpress.Web;
using DevExpress.Web.Mvc;
using FluentMigrator.Builders.Create.Table;
using FluentMigrator.Expressions;
using FluentValidation;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Extensions.DependencyInjection;
using Web.Framework.Common.Domain.Builders;
using Web.Framework.Common.Domain.Schema;
using Web.Framework.Common.Factories;
using Web.Framework.Common.Infrastructure.Configuration;
using Web.Framework.Common.Infrastructure.DependencyContainerRegistrar;
using Web.Framework.Common.Infrastructure.Extension;
using Web.Framework.Common.Infrastructure.Security;
using Web.Framework.Common.Infrastructure.Services;
using Web.Framework.Common.Models;
using Web.Framework.Controllers;
using Xunit;

namespace Web.Framework.Tests
{
    public class PiecesTests
    {
        /// <summary>
        /// Minimal controller that only records whether Dispose ran, so the test can tell whether
        /// ReleaseController disposes the controller it is given.
        /// </summary>
        private class DisposableController : IController, IDisposable
        {
            public bool Disposed { get; private set; }
            public void Execute(RequestContext requestContext) { }
            public void Dispose() => Disposed = true;
        }

        [Fact]
        public void ControllerFactoryAndResolverAnswerByNameAndType()
        {
            // The factory is called directly with this request context, so the name argument, not
            // the route's controller value, decides what gets created.
            var request = TestHost.Request("/Base/Index").Request.RequestContext;
            var factory = new ExternalControllerFactory();
            Assert.IsType<BaseController>(factory.CreateController(request, "Base"));
            // An unknown name and "Framework" must both come back as null rather than throwing.
            Assert.Null(factory.CreateController(request, "NoSuchName"));
            Assert.Null(factory.CreateController(request, "Framework"));
            var controller = new DisposableController();
            factory.ReleaseController(controller);
            Assert.True(controller.Disposed);

            // The same mapping is registered twice: GetService must give one instance, GetServices
            // must give both registrations (2), and an unregistered interface must give null
            // instead of throwing.
            var resolver = new DefaultDependencyResolver(new ServiceCollection()
                .AddTransient<IHomeService, HomeService>().AddTransient<IHomeService, HomeService>().BuildServiceProvider());
            Assert.IsType<HomeService>(resolver.GetService(typeof(IHomeService)));
            Assert.Null(resolver.GetService(typeof(IUserService)));
            Assert.Equal(2, resolver.GetServices(typeof(IHomeService)).Count());
        }

        [Fact]
        public void DependencyRegistrarsWireTheServicesInAutofacAndLightInject()
        {
            TestHost.UseMigratedDatabase();
            // The request must come before resolving, because the sign-in manager registered below
            // is read from the current request's OWIN context and HttpContext.Current would
            // otherwise be null.
            TestHost.Request("/Migration/Index");
            var builder = new ContainerBuilder();
            builder.RegisterModule<DependencyRegistrar>();
            builder.RegisterType<ModelDb>();
            builder.Register(c => HttpContext.Current.GetOwinContext().Get<ApplicationSignInManager>());
            using (var container = builder.Build())
            {
                foreach (var service in new[] { typeof(IHomeService), typeof(IMenuBuilderService), typeof(ILogsService), typeof(IUserService),
                             typeof(ISecurityService), typeof(IMenuBuilderModelFactory), typeof(IFileUploadService), typeof(IRepository<Menus>) })
                    Assert.NotNull(container.Resolve(service));
                // Validators are registered keyed by their closed IValidator<T> type; an empty
                // model must fail with exactly one message and a filled one must pass.
                var validator = container.ResolveKeyed<IValidator>(typeof(IValidator<TestModel>));
                Assert.Equal("Test is required", validator.Validate(new ValidationContext<TestModel>(new TestModel())).Errors.Single().ErrorMessage);
                Assert.True(validator.Validate(new ValidationContext<TestModel>(new TestModel { Test = "given" })).IsValid);
            }
            // LightInject path: a registrar subclass's Load fills a bare container, and no web
            // request or database is involved.
            var lightInject = new LightInject.ServiceContainer();
            new HomeRegistrar().Load(lightInject);
            Assert.IsType<HomeService>(lightInject.GetInstance(typeof(IHomeService)));
        }

        private class HomeRegistrar : LightInjectDependencyRegistrar
        {
            public override void Load(LightInject.ServiceContainer serviceContainer) => serviceContainer.Register<IHomeService, HomeService>();
        }

        /// <summary>
        /// One member carries a Description and one does not, covering both outcomes of
        /// GetDescription: the text, or null.
        /// </summary>
        private enum Described
        {
            [Description("First one")] First,
            Second
        }

        [Fact]
        public void SidebarAndStringHelpersFollowTheRoute()
        {
            var context = TestHost.Request("/Home/Index");
            // The route from /Home/Index carries action "Index", so "index" still counts as
            // active; "Edit" gives plain "nav-link".
            Assert.Equal("nav-link active", context.IsNavLinkActive("HomeController", "index"));
            Assert.Equal("nav-link", context.IsNavLinkActive("HomeController", "Edit"));
            // IsTreeOpen only needs RouteData, so a bare ViewContext carrying the request's route
            // data is enough; "Home" matches and "Menu" gives an empty string.
            var view = new ViewContext { RouteData = context.Request.RequestContext.RouteData };
            Assert.Equal("menu-open", view.IsTreeOpen("Home"));
            Assert.Equal("", view.IsTreeOpen("Menu"));

            Assert.Equal(new string(' ', 11) + "a", "a".AddSpace(2));
            Assert.Equal(" a", "a".AddSpace());
            Assert.True("".IsNullOrEmpty());
            Assert.Equal("First one", Described.First.GetDescription());
            Assert.Null(Described.Second.GetDescription());
        }

        [Fact]
        public void SettingHelpersConfigureWhatTheyAreGiven()
        {
            // A builder over a fresh expression needs no migration context; AsComputedColumn
            // writes "as <expr>" into the column's CustomType, adding " PERSISTED" unless false is
            // passed.
            var table = new CreateTableExpressionBuilder(new CreateTableExpression(), null);
            table.WithColumn("Total").AsComputedColumn("(A+B)").WithColumn("Sum").AsComputedColumn("(A+B)", false);
            Assert.Equal(new[] { "as (A+B) PERSISTED", "as (A+B)" }, table.Expression.Columns.Select(c => c.CustomType));

            // All three editor types must get the same validation setup: required, static error
            // display, and model errors shown.
            foreach (var editor in new EditorSettings[] { new TextBoxSettings().AddValidation(), new ComboBoxSettings().AddValidation(), new SpinEditSettings().AddValidation() })
            {
                Assert.True(editor.Properties.ValidationSettings.RequiredField.IsRequired);
                Assert.Equal(Display.Static, editor.Properties.ValidationSettings.Display);
                Assert.True(editor.ShowModelErrors);
            }
            // CustomButtonIcon returns the settings it changed, so the command buttons can be read
            // straight off the result.
            var buttons = new GridViewSettings().CustomButtonIcon().SettingsCommandButton;
            Assert.All(new[] { buttons.EditButton, buttons.DeleteButton, buttons.NewButton }, b => Assert.Equal(GridCommandButtonRenderMode.Image, b.RenderMode));
            Assert.Equal("edit_customization_32x32 dashboards_delete_svg_32x32 actions_add_32x32",
                string.Join(" ", buttons.EditButton.Image.IconID, buttons.DeleteButton.Image.IconID, buttons.NewButton.Image.IconID));

            var model = new DbModelBuilder();
            var menus = model.Entity<Menus>();
            var definition = model.Entity<DomainEntity>();
            // ran counts callbacks: Has and HasDefinition must each call their action once with
            // the same configuration object and return that object for chaining, giving a total of
            // 2.
            var ran = 0;
            Assert.Same(menus, menus.Has(e => ran += e == menus ? 1 : 0));
            Assert.Same(definition, definition.HasDefinition(e => ran += e == definition ? 1 : 0));
            Assert.Equal(2, ran);
        }

        [Fact]
        public void AutoMapperHelperMapsBothWaysAndOverQueries()
        {
            TestHost.Request("/Migration/Index");
            // The entity is mapped to its model and back, for single objects and over IQueryable,
            // and Id, Menu and Sort must survive each direction.
            var menu = new Menus { Id = "m1", Menu = "Home", Sort = 3 };
            var model = menu.ToModel<MenuModel>();
            Assert.Equal("m1 Home 3", $"{model.Id} {model.Menu} {model.Sort}");
            Assert.Equal("Home", model.ToModel<Menus>().Menu);
            Assert.Equal("Home", new[] { menu }.AsQueryable().ToModel<MenuModel>().Single().Menu);
            Assert.Equal(3, new[] { model }.AsQueryable().ToModel<Menus>().Single().Sort);
        }
    }
}
