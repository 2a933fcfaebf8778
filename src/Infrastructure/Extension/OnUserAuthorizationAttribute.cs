/*
 * MVC authorization filter that extends AuthorizeAttribute with a comma-separated role list and a
 * Method value. OnAuthorization runs the role check and the Method check, each of which can set a
 * redirect result carrying security=unauthorized, and runs the base authorization check.
 */
using System;
using System.Data.Entity;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Web.Framework.Common.Domain.Builders;
using Web.Framework.Common.Domain.Identity;
using Web.Framework.Common.Infrastructure.Services;

namespace Web.Framework.Common.Infrastructure.Extension
{
    public class OnUserAuthorizationAttribute : AuthorizeAttribute
    {
        /// <summary>
        /// Comma-separated role names; null or empty skips the role check.
        /// </summary>
        public string UserRoles { get; set; }
        /// <summary>
        /// Read, Create, Update and Delete pass ModuleValidation; any other value redirects.
        /// </summary>
        public Method Method { get; set; }
        public override void OnAuthorization(AuthorizationContext filterContext)
        {
            if (filterContext.HttpContext.User.Identity.IsAuthenticated)
                base.OnAuthorization(filterContext);
            UserRoleValidation(filterContext);
            ModuleValidation(filterContext);
            base.OnAuthorization(filterContext);
        }

        void ModuleValidation(AuthorizationContext filterContext)
        {
            var moduleService = DependencyResolver.Current.GetService<IRepository<Module>>();
            switch (Method)
            {
                case Method.Read:
                    break;
                case Method.Create:
                    break;
                case Method.Update:
                    break;
                case Method.Delete:
                    break;
                default:
                    // The route values hold only security, so MVC takes controller and action from
                    // the current request's route values.
                    filterContext.Result = new RedirectToRouteResult(
                        new RouteValueDictionary(new { security = "unauthorized" }));
                    break;
            }
        }

        void UserRoleValidation(AuthorizationContext filterContext)
        {
            if (!String.IsNullOrEmpty(UserRoles))
            {
                // Entries are not trimmed: "Admin,Editor" checks "Admin" and "Editor", but "Admin,
                // Editor" checks "Admin" and " Editor"; any one match passes.
                string[] roles = UserRoles.Split(',');
                if (!AuthorizationHelper.UserIsInRoles(filterContext.HttpContext.User, roles))
                {
                    filterContext.Result = new RedirectToRouteResult(
                        new RouteValueDictionary(new { security = "unauthorized" }));
                }
            }

        }
    }
}
