/*
 * Defines the columns of the Logs table and a FluentMigrator migration that creates it.
 * LogsEntityBuilder maps Id as a primary key of up to 128 characters and Errors as nullable text
 * of maximum length. LogsMigration passes its Create builder to the migration manager, which
 * builds the table.
 */
using FluentMigrator;
using FluentMigrator.Builders.Create.Table;
using Web.Framework.Common.Domain.Builders;
using Web.Framework.Common.Domain.Entity;
using Web.Framework.Common.Domain.Schema;
using Web.Framework.Common.Infrastructure.Services.Interfaces;

namespace Web.Framework.Common.Domain.Mapping
{
    public class LogsEntityBuilder : TSEntityBuilder<Logs>
    {
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            table.WithColumn("Id").AsString(128).PrimaryKey();
            table.WithColumn("Errors").AsString(int.MaxValue).Nullable();
        }
    }

    /// <summary>
    /// As an auto-reversing migration, its Down step is derived from the Create expressions and
    /// drops the table.
    /// </summary>
    [Migration(5092021815L, "Add Log")]
    public class LogsMigration : AutoReversingMigration
    {
        private readonly IMigrationManager _migrationManager;
        public LogsMigration(IMigrationManager migrationManager)
        {
            _migrationManager = migrationManager;
        }
        public override void Up()
        {
            _migrationManager.BuildTable<Logs>(Create);
        }
    }
}
