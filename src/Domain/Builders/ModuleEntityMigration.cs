/*
 * Migration 6 creates the Module table. It hands the Create root to the migration manager, which
 * builds the table from the Module type; AutoReversingMigration supplies the reversal.
 */
using FluentMigrator;
using Web.Framework.Common.Domain.Identity;
using Web.Framework.Common.Infrastructure.Services.Interfaces;

namespace Web.Framework.Common.Domain.Builders
{
    [Migration(6, "Module")]
    public class ModuleEntityMigration : AutoReversingMigration
    {
        private readonly IMigrationManager _migrationManager;

        public ModuleEntityMigration(IMigrationManager migrationManager)
        {
            _migrationManager = migrationManager;
        }

        public override void Up()
        {
            _migrationManager.BuildTable<Module>(Create);
        }
    }
}
