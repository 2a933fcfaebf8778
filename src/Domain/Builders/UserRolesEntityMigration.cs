/*
 * Creates the UserRoles table as FluentMigrator migration 2 by handing this migration's Create
 * root to the injected manager's BuildTable, which builds the columns.
 */
using FluentMigrator;
using Web.Framework.Common.Domain.Identity;
using Web.Framework.Common.Infrastructure.Services.Interfaces;

namespace Web.Framework.Common.Domain.Builders
{
    /// <summary>
    /// Number 2 creates UserRoles, which migrations 8 and 9 and the seed need.
    /// </summary>
    [Migration(2, "User Roles")]
    public class UserRolesEntityMigration : AutoReversingMigration
    {
        private readonly IMigrationManager _migrationManager;

        public UserRolesEntityMigration(IMigrationManager migrationManager)
        {
            _migrationManager = migrationManager;
        }

        public override void Up()
        {
            // There is no Down: on rollback, AutoReversingMigration reverses the expressions that
            // Up records.
            _migrationManager.BuildTable<UserRoles>(Create);
        }
    }
}
