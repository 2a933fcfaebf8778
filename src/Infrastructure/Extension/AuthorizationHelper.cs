/*
 * Extension that checks a principal's roles against the user table through a repository taken from
 * MVC's current dependency resolver.
 */
using System.Linq;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Microsoft.AspNet.Identity;
using Web.Framework.Common.Domain.Builders;
using Web.Framework.Common.Domain.Identity;
using Web.Framework.Common.Domain.Schema;
using Web.Framework.Common.Infrastructure.Security;
using Web.Framework.Common.Infrastructure.Services;

namespace Web.Framework.Common.Infrastructure.Extension
{
    public static class AuthorizationHelper
    {
        public static bool UserIsInRoles(this IPrincipal principal, params string[] roles)
        {
            var userService = DependencyResolver.Current.GetService<IRepository<Users>>();
            var menuService = DependencyResolver.Current.GetService<IRepository<Menus>>();
            var userId = principal.Identity.GetUserId();
            // An unauthenticated principal has no user id and is refused before any query runs.
            if (string.IsNullOrEmpty(userId))
                return false;

            // True when the user, if not soft-deleted, has at least one role whose name is in
            // roles; an empty roles array gives false.
            return userService
                .GetAll(x => x.UserRoles.Any(m => roles.Contains(m.Name)) && x.Id == userId)
                .Any();
        }
    }
}
