/*
 * Migration 7 creates the RolesInModule table. It passes the Create root to the migration manager,
 * which builds the table from the RolesInModule type; AutoReversingMigration supplies the
 * reversal.
 */
using FluentMigrator;
using Web.Framework.Common.Domain.Identity;
using Web.Framework.Common.Infrastructure.Services.Interfaces;

namespace Web.Framework.Common.Domain.Builders
{
    [Migration(7, "Roles In Module")]
    public class RolesInModuleMigration : AutoReversingMigration
    {
        private readonly IMigrationManager _migrationManager;

        public RolesInModuleMigration(IMigrationManager migrationManager)
        {
            _migrationManager = migrationManager;
        }

        public override void Up()
        {
            _migrationManager.BuildTable<RolesInModule>(Create);
        }
    }
}
