using FluentMigrator;
using Web.Framework.Common.Domain.Identity;
using Web.Framework.Common.Infrastructure.Services.Interfaces;

namespace Web.Framework.Common.Domain.Builders
{
    /// <summary>
    /// Number 1: the Users table comes first, since migrations 5 and 9 point foreign keys at it.
    /// </summary>
    [Migration(1, "Users")]
    public class UsersEntityMigration : AutoReversingMigration
    {
        private readonly IMigrationManager _migrationManager;

        public UsersEntityMigration(IMigrationManager migrationManager)
        {
            _migrationManager = migrationManager;
        }

        public override void Up()
        {
            _migrationManager.BuildTable<Users>(Create);
        }
    }
}
