/*
 * Contract for a component that registers its routes in a RouteCollection.
 */
using System.Web;
using System.Web.Routing;

namespace Web.Framework.Common.Infrastructure.Services
{
    public interface IRouteConfig
    {
        void Route(RouteCollection routes);
    }
}
