/*
 * Sets the MVC routes: .axd handler requests skip routing, and other paths map as
 * controller/action/id, defaulting to the Migration controller's Index, so "/" opens it.
 */
using System.Web.Mvc;
using System.Web.Routing;
using Web.Framework.Common.Infrastructure.Services;

namespace Web.Framework.Common.Infrastructure.Configuration
{
    public class RouteConfig : IRouteConfig
    {
        public void Route(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            routes.MapRoute("Default", "{controller}/{action}/{id}",
                new { controller = "Migration", action = "Index", id = UrlParameter.Optional });
        }
    }
}
