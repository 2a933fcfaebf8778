/*
 * Migration 5 makes sure the UsersInRoles join table exists, with UserId and RoleId together
 * forming one composite primary key, so each user and role pair appears only once. It then adds
 * foreign keys from UserClaims and UserLogins to Users.Id. Only the login key cascades on delete.
 */
using System.Data;
using FluentMigrator;
using Web.Framework.Common.Infrastructure.Services.Interfaces;

namespace Web.Framework.Common.Domain.Builders
{
    [Migration(5, "Users in Roles")]
    public class UsersInRolesEntityMigration : AutoReversingMigration
    {
        private readonly IMigrationManager _migrationManager;

        public UsersInRolesEntityMigration(IMigrationManager migrationManager)
        {
            _migrationManager = migrationManager;
        }

        public override void Up()
        {
            // Create the Users in Roles table if it doesn't already exists; the keys below are
            // created either way.
            if (!Schema.Table("UsersInRoles").Exists())
                Create.Table("UsersInRoles")
                    .WithColumn("UserId").AsString(128).PrimaryKey()
                    .WithColumn("RoleId").AsString(128).PrimaryKey();

            // These keys need the UserClaims, UserLogins and Users tables to exist already when
            // migration 5 runs.
            Create.ForeignKey()
                .FromTable("UserClaims")
                .ForeignColumn("UserId")
                .ToTable("Users")
                .PrimaryColumn("Id");

            Create.ForeignKey()
                .FromTable("UserLogins")
                .ForeignColumn("UserId")
                .ToTable("Users")
                .PrimaryColumn("Id")
                .OnDelete(Rule.Cascade);
        }
    }
}
