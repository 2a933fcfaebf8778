/*
 * Abstract base whose Load does nothing; a subclass overrides Load to register services.
 */
using LightInject;

namespace Web.Framework.Common.Infrastructure.DependencyContainerRegistrar
{
    public abstract class LightInjectDependencyRegistrar
    {
        public virtual void Load(ServiceContainer serviceContainer)
        {
            
        }
    }
}
