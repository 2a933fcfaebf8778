using AutoMapper;
using AutoMapper.Configuration;
using LightInject;
using LightInject.Microsoft.DependencyInjection;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Extensions.DependencyInjection;
using System.Web;
using System.Web.Mvc;
using Web.Framework.Common.Domain.Attachment;
using Web.Framework.Common.Domain.Builders;
using Web.Framework.Common.Domain.Identity;
using Web.Framework.Common.Factories;
using Web.Framework.Common.Infrastructure.Security;
using Web.Framework.Common.Infrastructure.Services;

namespace Web.Framework.Common.Infrastructure.Configuration
{
    public class GlobalConfig : HttpApplication
    {

        public GlobalConfig()
        {
            // Runs for every HttpApplication instance, and ASP.NET creates several, so the setup
            // is repeated each time.
            ConfigureService(new ServiceCollection());
        }

        protected virtual void ConfigureService(IServiceCollection services)
        {

            AutoMapperConfig.AddAutoMapperConfig(services);
            // Transient registration means every repository resolution gets its own context, so
            // tracked changes in one are not seen by another.
            services.AddTransient<ModelDb>();
            // The user manager comes from the OWIN context and therefore needs a live HTTP
            // request.
            services.AddScoped<ApplicationUserManager>(x => HttpContext.Current.GetOwinContext().GetUserManager<ApplicationUserManager>());
            var container = new ServiceContainer();
            // The provider returned here is discarded. The container itself holds the
            // registrations.
            container.CreateServiceProvider(services);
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

        }


    }
}
