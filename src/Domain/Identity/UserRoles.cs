/*
 * Role entity for ASP.NET Identity, stored in the UserRoles table. It links to its users and,
 * through RolesInModule, to its module permissions. Its Id comes from BaseEntity.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.AspNet.Identity;
using Web.Framework.Common.Domain.Schema;

namespace Web.Framework.Common.Domain.Identity
{
    [Table("UserRoles")]

    public class UserRoles : BaseEntity, IRole<string>
    {
        /// <summary>
        /// Both collections start empty, so users and permissions can be added to a new role at
        /// once.
        /// </summary>
        public UserRoles()
        {
            Users = new HashSet<Users>();
            RolesInModules = new HashSet<RolesInModule>();
        }
        public string Name { get; set; }
        public string Description { get; set; }
        public virtual ICollection<Users> Users { get; set; }
        public virtual ICollection<RolesInModule> RolesInModules { get; set; }
    }
}
