/*
 * Fluent helpers for Entity Framework entity configuration: Has and HasDefinition run a caller's
 * configuration action on an EntityTypeConfiguration and return it for chaining, differing only in
 * the entity base type they accept. DomainEntity is an empty IBaseEntity implementation that meets
 * HasDefinition's constraint.
 */
using Microsoft.AspNet.Identity;
using System;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration;
using System.Data.Entity.ModelConfiguration.Configuration;
using System.Linq.Expressions;
using System.Web;
using Web.Framework.Common.Domain.Builders;
using Web.Framework.Common.Domain.Identity;
using Web.Framework.Common.Domain.Schema;

namespace Web.Framework.Common.Infrastructure.Extension
{
    public static class ModelBuilderHelper
    {


        private static StructuralTypeConfiguration<object> _properties;





        public static EntityTypeConfiguration<TEntity> Has<TEntity>(this EntityTypeConfiguration<TEntity> entity, Action<EntityTypeConfiguration<TEntity>> properties)
            where TEntity : BaseEntity

        {
           // The action runs at once, before the return, so its settings are in place when
           // chaining continues.
           properties(entity);
            return entity;
        }
        public static EntityTypeConfiguration<TEntity> HasDefinition<TEntity>(this EntityTypeConfiguration<TEntity> entity, Action<EntityTypeConfiguration<TEntity>> properties)
           where TEntity : DomainEntity

        {
            properties(entity);
            return entity;
        }

    }

    public class DomainEntity : IBaseEntity
    {
    }
}
