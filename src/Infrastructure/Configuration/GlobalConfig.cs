/*
 * Sets the application up at start: a service collection is filled with AutoMapper, the EF
 * context, identity managers taken from OWIN, a FluentMigrator runner over SQLite and the
 * application services, then copied into a LightInject container that ConfigureContainer extends
 * and hooks into MVC. The constructor runs this once per AppDomain behind a static lock and flag.
 * Application_Start then finds every concrete IRouteConfig type in the loaded assemblies and lets
 * each add its routes to the global route table. Subclasses can override each of these steps.
 */
using System;
using System.Configuration;
using System.Linq;
using AutoMapper;
using AutoMapper.Configuration;
using FluentMigrator.Runner;
using FluentMigrator.Runner.Generators.SQLite;
using LightInject;
using LightInject.Microsoft.DependencyInjection;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Extensions.DependencyInjection;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Web.Framework.Common.Domain.Builders;
using Web.Framework.Common.Domain.Identity;
using Web.Framework.Common.Factories;
using Web.Framework.Common.Infrastructure.Security;
using Web.Framework.Common.Infrastructure.Services;
using Web.Framework.Common.Infrastructure.Services.Interfaces;

namespace Web.Framework.Common.Infrastructure.Configuration
{
    public class GlobalConfig : HttpApplication
    {
        /// <summary>
        /// Static, so all HttpApplication instances in the AppDomain share it; _configured is read
        /// and written only under this lock.
        /// </summary>
        private static readonly object ConfigureLock = new object();
        private static bool _configured;

        public GlobalConfig()
        {
            // ASP.NET creates several HttpApplication instances; the first one sets up the
            // container and MVC's resolver, and the others share them.
            lock (ConfigureLock)
            {
                if (_configured)
                    return;
                ConfigureService(new ServiceCollection());
                // Set only after ConfigureService returns, so if setup throws, the next instance
                // that is created tries again.
                _configured = true;
            }
        }

        protected virtual void ConfigureService(IServiceCollection services)
        {

            AutoMapperConfig.AddAutoMapperConfig(services);
            services.AddTransient<ModelDb>();
            // Both managers are read from the OWIN context of the current request, so they can be
            // resolved only while a request is running.
            services.AddScoped<ApplicationUserManager>(x => HttpContext.Current.GetOwinContext().GetUserManager<ApplicationUserManager>());
            services.AddScoped<ApplicationSignInManager>(x => HttpContext.Current.GetOwinContext().Get<ApplicationSignInManager>());
            // Migrations are built from this collection, with the services they take.
            services.AddFluentMigratorCore().ConfigureRunner(runner => runner
                .AddSQLite()
                .AddSQLiteBridge()
                .WithGlobalConnectionString(ConfigurationManager.ConnectionStrings["ModelDb"].ConnectionString)
                .ScanIn(typeof(GlobalConfig).Assembly).For.Migrations());
            services.AddTransient<IMigrationManager, MigrationManager>();
            // Open generic: each IRepository<T> becomes Repository<T>, which is built with the
            // transient ModelDb registered above.
            services.AddTransient(typeof(IRepository<>), typeof(Repository<>));
            services.AddTransient<IHomeService, HomeService>();
            services.AddTransient<IFileUploadService, FileUploadService>();
            services.AddTransient<IMenuBuilderService, MenuBuilderService>();
            services.AddTransient<IMenuBuilderModelFactory, MenuBuilderModelFactory>();
            services.AddTransient<IUserService, UserService>();
            services.AddTransient<ILogsService, LogsService>();
            services.AddTransient<ISecurityService, SecurityService>();
            var container = new ServiceContainer();
            // Copies the collection's registrations into the LightInject container.
            container.CreateServiceProvider(services);
            // Runs afterwards, so its registrations are added on top of those copied from the
            // collection.
            ConfigureContainer(container);
        }

        protected virtual void ConfigureContainer(ServiceContainer container)
        {
            //register custom services here


            container.Register(typeof(IRepository<>), typeof(Repository<>));
            container.EnableMvc();


        }

        protected virtual void Application_Start()
        {
            // Every IRouteConfig of the loaded assemblies adds its routes.
            var routeConfigs = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(x => x.GetTypes().Where(m => typeof(IRouteConfig).IsAssignableFrom(m) && !m.IsAbstract));
            // Each IRouteConfig type is built with Activator.CreateInstance, so it needs a public
            // parameterless constructor; routes are added in assembly and type enumeration order.
            foreach (var routeConfig in routeConfigs)
                ((IRouteConfig)Activator.CreateInstance(routeConfig)).Route(RouteTable.Routes);
        }


    }
}
