/*
 * Creates the UserLogins table as FluentMigrator migration 4 by handing this migration's Create
 * root to the injected manager's BuildTable, which builds the columns.
 */
using FluentMigrator;
using Web.Framework.Common.Domain.Identity;
using Web.Framework.Common.Infrastructure.Services.Interfaces;

namespace Web.Framework.Common.Domain.Builders
{
    /// <summary>
    /// Number 4 creates UserLogins, linked to Users by migration 5.
    /// </summary>
    [Migration(4, "User Logins")]
    public class UserLoginsEntityMigration : AutoReversingMigration
    {
        private readonly IMigrationManager _migrationManager;

        public UserLoginsEntityMigration(IMigrationManager migrationManager)
        {
            _migrationManager = migrationManager;
        }

        public override void Up()
        {
            // There is no Down: on rollback, AutoReversingMigration reverses the expressions that
            // Up records.
            _migrationManager.BuildTable<UserLogins>(Create);
        }
    }
}
