/*
 * Contract for a component that configures the OWIN pipeline through IAppBuilder.
 */
using Owin;

namespace Web.Framework.Common.Infrastructure.Configuration
{
    public interface IMiddlewareBuilder
    {
        void Configure(IAppBuilder app);
    }
}
