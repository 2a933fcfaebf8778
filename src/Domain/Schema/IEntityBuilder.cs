/*
 * Contract for types that add an entity's columns to a FluentMigrator create-table expression.
 */
using FluentMigrator.Builders.Create.Table;

namespace Web.Framework.Common.Domain.Schema
{
    public interface IEntityBuilder
    {
        void MapEntity(CreateTableExpressionBuilder table);
    }
}
