// Part of the database stand-in (SQLite for SQL Server): FluentMigrator's SQLite generator with a
// quoter that renders SystemMethods.NewGuid as random hex text, and foreign keys skipped (LOOSE),
// since SQLite cannot add them by ALTER TABLE.
using FluentMigrator;
using FluentMigrator.Runner;
using FluentMigrator.Runner.Generators;
using FluentMigrator.Runner.Generators.SQLite;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace FluentMigrator.Runner.Generators.SQLite
{
    public static class SQLiteBridge
    {
        /// <summary>
        /// Call after AddSQLite: registers the generator again with the bridging quoter.
        /// </summary>
        public static IMigrationRunnerBuilder AddSQLiteBridge(this IMigrationRunnerBuilder builder)
        {
            builder.Services.AddScoped(sp => new SQLiteGenerator(new GuidSQLiteQuoter(), sp.GetRequiredService<ISQLiteTypeMap>(),
                Options.Create(new GeneratorOptions { CompatibilityMode = CompatibilityMode.LOOSE })));
            return builder;
        }

        private class GuidSQLiteQuoter : SQLiteQuoter
        {
            public GuidSQLiteQuoter() : base(false)
            {
            }

            public override string FormatSystemMethods(SystemMethods value)
                => value == SystemMethods.NewGuid ? "(lower(hex(randomblob(16))))" : base.FormatSystemMethods(value);
        }
    }
}
