/*
 * Join entity between Module and UserRoles that holds the Look, Make, Edit and Remove permission
 * flags for one role in one module.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Web.Framework.Common.Domain.Schema;

namespace Web.Framework.Common.Domain.Identity
{
    [Table("RolesInModule")]
    public class RolesInModule   : BaseEntity
    {

        public string ModuleId { get; set; }
        public string RoleId { get; set; }
        public bool Look { get; set; }
        public bool Make { get; set; }
        public bool Edit { get; set; }
        public bool Remove { get; set; }
        /// <summary>
        /// ModuleId and RoleId are the foreign key columns behind the Module and UserRole
        /// navigations.
        /// </summary>
        [ForeignKey("ModuleId")]
        public virtual Module Module { get; set; }

        [ForeignKey("RoleId")]
        public virtual UserRoles UserRole { get; set; }
    }
}
