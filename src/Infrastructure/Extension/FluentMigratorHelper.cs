/*
 * Adds a computed-column type to FluentMigrator table creation by emitting custom SQL.
 */
using FluentMigrator.Builders.Create.Table;

namespace Web.Framework.Common.Infrastructure.Extension
{
    public static class FluentMigratorHelper
    {
        /// <summary>
        /// For formula "a + b" it emits "as a + b PERSISTED", or "as a + b" when persisted is
        /// false.
        /// </summary>
        public static ICreateTableColumnOptionOrWithColumnSyntax AsComputedColumn(this ICreateTableColumnAsTypeSyntax fluent, string formula, bool persisted = true)
        {
            if (persisted)
                return fluent.AsCustom("as " + formula + " PERSISTED");

            return fluent.AsCustom("as " + formula);
        }
    }
}
