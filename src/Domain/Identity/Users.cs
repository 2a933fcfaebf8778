/*
 * Holds one account's sign-in, profile and lockout data as an Entity Framework entity; UserStores
 * reads and sets its hash, lockout and failed-count fields and adds to its role collection, whose
 * names become role claims.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNet.Identity;
using Web.Framework.Common.Domain.Schema;

namespace Web.Framework.Common.Domain.Identity
{
    /// <summary>
    /// An Identity user whose string Id comes from BaseEntity; its roles are kept in UsersInRoles.
    /// </summary>
    public class Users : BaseEntity, IUser<string>
    {
        public Users()
        {
            // An empty set lets UserStores.AddToRoleAsync add roles to a user that never came from
            // the database.
            UserRoles = new HashSet<UserRoles>();
        }
        public string UserName { get; set; }
        public string Email { get; set; }
        public bool EmailConfirmed { get; set; }
        public string PasswordHash { get; set; }
        public bool PhoneNumberConfirmed { get; set; }
        public bool TwoFactorEnabled { get; set; }
        public bool LockoutEnabled { get; set; }
        public int AccessFailedCount { get; set; }
        public DateTime? LockoutEndDateUtc { get; set; }
        public int TenantCode { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public virtual ICollection<UserRoles> UserRoles { get; set; }
    }
}
