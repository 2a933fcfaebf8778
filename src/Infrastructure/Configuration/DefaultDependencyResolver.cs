/*
 * Adapts an IServiceProvider to MVC's IDependencyResolver, so MVC's lookups of one service and of
 * all services for a type both go to the same provider.
 */
using System;
using System.Web.Mvc;
using Microsoft.Extensions.DependencyInjection;

namespace Web.Framework.Common.Infrastructure.Configuration
{
    public class DefaultDependencyResolver : IDependencyResolver
    {
        /// <summary>
        /// Protected so a subclass can reach the provider; only the constructor sets it here.
        /// </summary>
        protected IServiceProvider serviceProvider;

        public DefaultDependencyResolver(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }
        public object GetService(Type serviceType)
        {
            return serviceProvider.GetService(serviceType);
        }

        public System.Collections.Generic.IEnumerable<object> GetServices(Type serviceType)
        {
            return serviceProvider.GetServices(serviceType);
        }
    }
}
