// Stand-in for LightInject.Mvc and LightInject.Microsoft.DependencyInjection (not served here).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Owin.Host.SystemWeb;

namespace LightInject
{
    public static class LightInjectMvcExtensions
    {
        /// <summary>
        /// Registers the controllers of the loaded assemblies and makes the container MVC's
        /// resolver, with one scope per web request.
        /// </summary>
        public static void EnableMvc(this ServiceContainer container)
        {
            foreach (var controller in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => a.GetExportedTypes())
                         .Where(t => typeof(IController).IsAssignableFrom(t) && !t.IsAbstract))
                container.Register(controller);
            DependencyResolver.SetResolver(new LightInjectMvcDependencyResolver(container));
        }
    }

    public class LightInjectMvcDependencyResolver : IDependencyResolver
    {
        private readonly ServiceContainer _container;

        public LightInjectMvcDependencyResolver(ServiceContainer container)
        {
            _container = container;
        }

        public object GetService(Type serviceType) => Factory().TryGetInstance(serviceType);

        public IEnumerable<object> GetServices(Type serviceType) => Factory().GetAllInstances(serviceType);

        private IServiceFactory Factory()
        {
            var http = HttpContext.Current;
            return http == null ? (IServiceFactory)_container : OwinHttpModule.PerRequest(http, _container, () => new Scope(_container));
        }
    }
}

namespace LightInject.Microsoft.DependencyInjection
{
    public static class DependencyInjectionContainerExtensions
    {
        /// <summary>
        /// Builds Microsoft's provider from the collection and lets the container take from it what
        /// it lacks, from one provider scope per web request (the root provider outside a request).
        /// </summary>
        public static IServiceProvider CreateServiceProvider(this IServiceContainer container, IServiceCollection services)
        {
            var provider = services.BuildServiceProvider();
            var isService = provider.GetRequiredService<IServiceProviderIsService>();
            container.RegisterFallback((type, name) => isService.IsService(type), request => RequestProvider(provider).GetService(request.ServiceType));
            return provider;
        }

        private static IServiceProvider RequestProvider(ServiceProvider provider)
        {
            var http = HttpContext.Current;
            return http == null ? provider : OwinHttpModule.PerRequest(http, provider, provider.CreateScope).ServiceProvider;
        }
    }
}
