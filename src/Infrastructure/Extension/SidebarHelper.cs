/*
 * View helpers that compare a link's controller and action with the current route to pick CSS
 * classes for the sidebar: link classes for a page link and an open class for its group. Both
 * strip the word "controller" from the given name, so a type name and a bare name compare the
 * same.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Web.Framework.Common.Infrastructure.Extension
{
    public static class SidebarHelper
    {
        public static string IsNavLinkActive(this HttpContext httpContext, string controller, string action)
        {
            // The route must hold Action and Controller values; a missing one is null, and
            // ToString on it throws.
            var getFromAction = httpContext.Request.RequestContext.RouteData.Values["Action"].ToString().ToLower();
            var getFromController = httpContext.Request.RequestContext.RouteData.Values["Controller"].ToString().ToLower();
            // Example: "HomeController" becomes "home"; a name without "controller" is kept and
            // matched ignoring case, and a null name never matches.
            controller = controller == null ? null : controller.ToLower().Contains("controller") ? controller?.ToLower().Replace("controller", "") : controller;
            if (string.Equals(controller, getFromController, StringComparison.CurrentCultureIgnoreCase) && string.Equals(action, getFromAction, StringComparison.CurrentCultureIgnoreCase))
            {
                return "nav-link active";
            }
            return "nav-link";
        }
        public static string IsTreeOpen(this ViewContext viewContext, string controller)
        {
            var getFromController = viewContext.RouteData.Values["Controller"].ToString().ToLower();

            controller = controller == null ? null : controller.ToLower().Contains("controller") ? controller?.ToLower().Replace("controller", "") : controller;
            if (string.Equals(controller, getFromController, StringComparison.CurrentCultureIgnoreCase))
            {
                // A matching controller opens the group; any other gets an empty class.
                return "menu-open";
            }
            return "";
        }
    }
}
