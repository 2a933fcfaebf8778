/*
 * Migration 9 links the UsersInRoles join table to its parent tables with two foreign keys: UserId
 * to Users.Id and RoleId to UserRoles.Id. Reversal is generated from Up.
 */
using System.Data;
using FluentMigrator;
using Web.Framework.Common.Infrastructure.Services.Interfaces;

namespace Web.Framework.Common.Domain.Builders
{
    [Migration(9, "Foreign key Users in Roles")]
    public class ForeignKeyUsersInRoleEntityMigration : AutoReversingMigration
    {
        private readonly IMigrationManager _migrationManager;

        public ForeignKeyUsersInRoleEntityMigration(IMigrationManager migrationManager)
        {
            _migrationManager = migrationManager;
        }

        public override void Up()
        {
            // This key sets no delete rule, unlike the role key below, which cascades. Removing a
            // Users row is therefore left to the database's default behavior.
            Create.ForeignKey()
                .FromTable("UsersInRoles")
                .ForeignColumn("UserId")
                .ToTable("Users")
                .PrimaryColumn("Id");
            
            Create.ForeignKey()
                .FromTable("UsersInRoles")
                .ForeignColumn("RoleId")
                .ToTable("UserRoles")
                .PrimaryColumn("Id")
                .OnDelete(Rule.Cascade);
        }
    }
}
