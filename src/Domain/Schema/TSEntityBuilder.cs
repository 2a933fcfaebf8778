/*
 * Generic base for entity builders, limited to IBaseEntity types; subclasses supply the column
 * mapping through MapEntity.
 */
using FluentMigrator.Builders.Create.Table;
using Web.Framework.Common.Attributes;

namespace Web.Framework.Common.Domain.Schema
{
    public abstract class TSEntityBuilder<TEntity> : IEntityBuilder where TEntity : IBaseEntity
    {

        public abstract void MapEntity(CreateTableExpressionBuilder table);
    }
}
