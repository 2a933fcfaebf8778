/*
 * Entity for the Module table: a named area of the site tied to one controller and four action
 * names (view, create, update, delete), with its role permissions held in RolesInModule rows.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Web.Framework.Common.Domain.Schema;

namespace Web.Framework.Common.Domain.Identity
{
    [Table("Module")]
    public class Module : BaseEntity
    {
        public Module()
        {
            // The collection starts empty, so role links can be added to a new module without a
            // null check.
            RolesInModules = new HashSet<RolesInModule>();
        }
        public string ModuleName { get; set; }
        public string Controller { get; set; }
        public string ViewAction { get; set; }
        public string CreateAction { get; set; }
        public string UpdateAction { get; set; }
        public string DeleteAction { get; set; }
        public virtual ICollection<RolesInModule> RolesInModules { get; set; }
    }
}
