/*
 * Runs the migration manager and MigrationController against a new SQLite database from TestHost.
 * A first run builds the tables and seeds one Root user, and a second run adds nothing. A
 * migration that fails is logged with the request's controller, action and method, and reversing
 * it removes the tables. BuildTable is checked separately: it turns an entity's properties,
 * attributes and nullable types into column definitions. Each test sends a request through
 * TestHost before it resolves the manager or controller, and the logged row is expected to start
 * with that request's values.
 */
using System.Linq;
using FluentMigrator;
using FluentMigrator.Builders.Create;
using FluentMigrator.Expressions;
using FluentMigrator.Infrastructure;
using Web.Framework.Common.Attributes;
using Web.Framework.Common.Domain.Entity;
using Web.Framework.Common.Domain.Schema;
using Web.Framework.Common.Infrastructure.Configuration;
using Web.Framework.Common.Infrastructure.Services.Interfaces;
using Web.Framework.Controllers;
using Xunit;

namespace Web.Framework.Tests
{
    public class MigrationTests
    {
        private const string Tables = "SELECT name FROM sqlite_master WHERE type = @p0 ORDER BY name";

        [Fact]
        public void MigrationBuildsTheSchemaAndSeedsTheRootUserOnce()
        {
            TestHost.NewDatabase();
            TestHost.Request("/Migration/Migration", "POST");
            var manager = TestHost.Resolve<IMigrationManager>();
            // Before the first run, migrations are pending; after it, none are pending.
            Assert.True(manager.CheckPendingMigration());

            TestHost.Resolve<MigrationController>().Migration();

            Assert.Equal(new[] { "Logs", "Menus", "Module", "RolesInModule", "UserClaims", "UserLogins", "UserRoles", "Users", "UsersInRoles", "VersionInfo" },
                TestHost.Query(Tables, "table"));
            Assert.Equal("Id|Errors|Action|Controller|Method|CreatedOnUtc|UpdateOnUtc|Deleted|CreatedBy|UpdatedBy",
                string.Join("|", TestHost.Query("SELECT name FROM pragma_table_info(@p0)", "Logs")));
            // FluentMigrator writes one VersionInfo row for each migration it applies, so this
            // count is the number of migrations applied.
            Assert.Equal(12, TestHost.Query("SELECT Version FROM VersionInfo").Count);
            var user = TestHost.Query("SELECT u.PasswordHash, r.Name FROM Users u JOIN UsersInRoles ur ON ur.UserId = u.Id JOIN UserRoles r ON r.Id = ur.RoleId WHERE u.UserName = @p0", "controller@seed.example")
                .Single().Split('|');
            // The seeded password value must not be the placeholder text and must be longer than
            // 20 characters.
            Assert.NotEqual("<DEFAULT_PASSWORD>", user[0]);
            Assert.True(user[0].Length > 20);
            Assert.Equal("Root", user[1]);
            Assert.False(manager.CheckPendingMigration());

            // A second run with nothing pending must not seed the user or the role again.
            TestHost.Resolve<MigrationController>().Migration();
            Assert.Single(TestHost.Query("SELECT Id FROM Users"));
            Assert.Single(TestHost.Query("SELECT Id FROM UserRoles"));
        }

        [Fact]
        public void FailedMigrationIsLoggedAndReverseTakesTheTablesAway()
        {
            TestHost.NewDatabase();
            TestHost.Request("/Migration/Migration", "POST");
            TestHost.Resolve<IMigrationManager>().Run();
            // Removing version 1 makes the first migration pending again over tables that already
            // exist, and the next run is expected to throw.
            TestHost.Query("DELETE FROM VersionInfo WHERE Version = @p0", 1);
            // A new POST request is made so that the log row records Migration, Migration and POST
            // as its controller, action and method.
            TestHost.Request("/Migration/Migration", "POST");
            var manager = TestHost.Resolve<IMigrationManager>();

            Assert.ThrowsAny<System.Exception>(manager.Run);

            var log = TestHost.Query("SELECT Controller, Action, Method, Errors FROM Logs").Single();
            Assert.StartsWith("Migration|Migration|POST|", log);
            Assert.Contains("Users", log);

            // After the reverse, VersionInfo is empty and only UsersInRoles and VersionInfo are
            // left as tables.
            manager.ReverseMigration(typeof(GlobalConfig).Assembly);

            Assert.Empty(TestHost.Query("SELECT Version FROM VersionInfo"));
            Assert.Equal(new[] { "UsersInRoles", "VersionInfo" }, TestHost.Query(Tables, "table"));
        }

        /// <summary>
        /// Code carries the attribute with 50 and false, which the test expects as a size of 50 and
        /// a column that is not nullable. Count and Note have no attribute, and both come out
        /// nullable.
        /// </summary>
        private class Sample : BaseEntity
        {
            [TSFluentMigrator(50, false)]
            public string Code { get; set; }
            public int? Count { get; set; }
            public string Note { get; set; }
        }

        [Fact]
        public void BuildTableTakesEntityBuildersAttributesAndNullableTypes()
        {
            // This test only needs services for the request; it reads no table, so it makes no new
            // database.
            TestHost.Request("/Migration/Index");
            var manager = TestHost.Resolve<IMigrationManager>();

            var sample = Columns<Sample>(manager);
            // The entity's own properties come after Id, and the BaseEntity audit columns follow
            // them, from CreatedOnUtc to UpdatedBy.
            Assert.Equal("Id Code Count Note CreatedOnUtc UpdateOnUtc Deleted CreatedBy UpdatedBy", string.Join(" ", sample.Select(c => c.Name)));
            Assert.True(sample[0].IsPrimaryKey);
            Assert.Equal(SystemMethods.NewGuid, sample[0].DefaultValue);
            Assert.Equal(50, sample[1].Size);
            Assert.False(sample[1].IsNullable);
            Assert.True(sample[2].IsNullable);
            Assert.True(sample[3].IsNullable);
            // Index 6 is Deleted, which must not be nullable.
            Assert.False(sample[6].IsNullable);

            // Menus and Logs override the Sample defaults: Menus' Id has a size of 128, and Logs'
            // Id has no SystemMethods default while Errors has a size of int.MaxValue.
            var menus = Columns<Menus>(manager);
            Assert.Equal(new[] { "Id", "ParentMenuId", "Menu" }, menus.Take(3).Select(c => c.Name));
            Assert.Equal(128, menus[0].Size);
            var logs = Columns<Logs>(manager);
            Assert.Equal(new[] { "Id", "Errors" }, logs.Take(2).Select(c => c.Name));
            Assert.IsNotType<SystemMethods>(logs[0].DefaultValue);
            Assert.Equal(int.MaxValue, logs[1].Size);
        }

        private static System.Collections.Generic.List<FluentMigrator.Model.ColumnDefinition> Columns<TEntity>(IMigrationManager manager)
        {
            // The context only collects expressions. Single makes sure BuildTable added exactly
            // one, and the cast makes sure it is a create-table expression.
            var context = new MigrationContext(null, null, null);
            manager.BuildTable<TEntity>(new CreateExpressionRoot(context));
            return ((CreateTableExpression)context.Expressions.Single()).Columns.ToList();
        }
    }
}
