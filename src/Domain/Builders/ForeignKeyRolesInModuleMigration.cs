/*
 * Adds two foreign keys from the RolesInModule table as migration 8: ModuleId to Module.Id and
 * RoleId to UserRoles.Id. Both cascade on delete. Because the class derives from
 * AutoReversingMigration, rolling back removes both keys without a written Down method.
 */
using System.Data;
using FluentMigrator;
using Web.Framework.Common.Infrastructure.Services.Interfaces;

namespace Web.Framework.Common.Domain.Builders
{
    [Migration(8, "Create Foreign Key Roles In Module")]
    public class ForeignKeyRolesInModuleMigration : AutoReversingMigration
    {
        private readonly IMigrationManager _migrationManager;

        public ForeignKeyRolesInModuleMigration(IMigrationManager migrationManager)
        {
            _migrationManager = migrationManager;
        }

        public override void Up()
        {
            // With cascade, deleting a Module row also deletes the RolesInModule rows that point
            // at it.
            Create.ForeignKey()
                .FromTable("RolesInModule")
                .ForeignColumn("ModuleId")
                .ToTable("Module")
                .PrimaryColumn("Id")
                .OnDelete(Rule.Cascade);

            Create.ForeignKey()
                .FromTable("RolesInModule")
                .ForeignColumn("RoleId")
                .ToTable("UserRoles")
                .PrimaryColumn("Id")
                .OnDelete(Rule.Cascade);
        }
    }
}
