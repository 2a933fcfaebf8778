/*
 * Builds and runs FluentMigrator schema changes. Run and CheckPendingMigration hand off to the
 * migration runner, and ReverseMigration rolls back one assembly's migrations newest first while
 * removing their version records. BuildTable starts a create-table expression named after the
 * entity type, and RetrieveTableExpressions fills it in a fixed order: an optional entity-builder
 * mapping, a default string Id key if none was mapped, one column per supported property not yet
 * mapped, then five audit columns. _typeMapping decides which property types become columns.
 */
using FluentMigrator;
using FluentMigrator.Builders.Create;
using FluentMigrator.Builders.Create.Table;
using FluentMigrator.Expressions;
using FluentMigrator.Infrastructure;
using FluentMigrator.Model;
using FluentMigrator.Runner;
using FluentMigrator.Runner.Initialization;
using FluentMigrator.Runner.VersionTableInfo;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using Web.Framework.Common.Attributes;
using Web.Framework.Common.Domain.Entity;
using Web.Framework.Common.Domain.Schema;
using Web.Framework.Common.Infrastructure.Services.Interfaces;

namespace Web.Framework.Common.Infrastructure.Services
{
    public class MigrationManager : IMigrationManager
    {
        private readonly IMigrationRunner _migrationRunner;

        private readonly IFilteringMigrationSource _filteringMigrationSource;

        private readonly IMigrationRunnerConventions _migrationRunnerConventions;
        
        private readonly IVersionLoader _versionLoader;
        
        private readonly ILogsService _logsService;

        /// <summary>
        /// Maps property types to column types: strings default to nullable, decimal uses precision
        /// 18 and scale 4, and byte[] gets int.MaxValue as its size. Types not listed here, such as
        /// enums, float or class types, get no column; string is handled apart so its attribute can
        /// override the mapping.
        /// </summary>
        private readonly Dictionary<Type, Action<ICreateTableColumnAsTypeSyntax>> _typeMapping;

        public MigrationManager(IMigrationRunner migrationRunner, IFilteringMigrationSource filteringMigrationSource, IMigrationRunnerConventions migrationRunnerConventions, 
            IVersionLoader versionLoader, ILogsService logsService)
        {
            _migrationRunner = migrationRunner;
            _filteringMigrationSource = filteringMigrationSource;
            _migrationRunnerConventions = migrationRunnerConventions;
            _versionLoader = versionLoader;
            _logsService = logsService;

            _typeMapping = new Dictionary<Type, Action<ICreateTableColumnAsTypeSyntax>>
            {
                { typeof(int), c => c.AsInt32() },
                { typeof(string), c => c.AsString().Nullable() },
                { typeof(bool), c => c.AsBoolean() },
                { typeof(decimal), c => c.AsDecimal(18, 4) },
                { typeof(DateTime), c => c.AsDateTime2() },
                { typeof(byte[]), c => c.AsBinary(int.MaxValue) },
                { typeof(Guid), c => c.AsGuid() },
                {typeof(DateTimeOffset), c => c.AsDateTimeOffset() },
                { typeof(byte), c => c.AsByte() },
                { typeof(long), c => c.AsInt64() },
            };
        }

        public void Run()
        {
            try
            {
                _migrationRunner.MigrateUp();
            }
            catch (Exception ex)
            {
                // Logs the message and then rethrows the original exception; if LogError itself
                // fails, its InvalidOperationException propagates instead.
                _logsService.LogError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// GetMigrations returns versions in ascending order and they are reversed, so versions 1,
        /// 2, 3 run Down as 3, 2, 1. Each version record is deleted right after its Down, keeping
        /// the version table in step with the schema. A null assembly reverses every migration the
        /// source returns.
        /// </summary>
        public void ReverseMigration(Assembly assembly)
        {
            var migrations = GetMigrations(assembly).Reverse().ToList();
            foreach (var migration in migrations)
            {
                _migrationRunner.Down(migration.Migration);
                _versionLoader.DeleteVersion(migration.Version);
            }
        }

        private IEnumerable<IMigrationInfo> GetMigrations(Assembly assembly)
        {
            // A null assembly turns the filter off, and a null result from the source becomes an
            // empty sequence.
            var migrations = _filteringMigrationSource.GetMigrations(t => assembly == null || t.Assembly == assembly)
                    ?? Enumerable.Empty<IMigration>();

            return migrations.Select(m => _migrationRunnerConventions.GetMigrationInfoForMigration(m)).OrderBy(migration => migration.Version);
        }

        public void BuildTable<TEntity>(ICreateExpressionRoot create)
        {
            // The builder is cast to CreateTableExpressionBuilder because RetrieveTableExpressions
            // needs its Expression and CurrentColumn; the table name is the bare type name, so
            // Users becomes table Users.
            var entityBuilder =
                (create.Table(typeof(TEntity).Name))
                as CreateTableExpressionBuilder;

            var type = typeof(TEntity);
            RetrieveTableExpressions(type, entityBuilder);
        }

        public bool CheckPendingMigration()
        {
            return _migrationRunner.HasMigrationsToApplyUp();
        }

        private void RetrieveTableExpressions(Type type, CreateTableExpressionBuilder builder)
        {
            // Takes the first IEntityBuilder type in any loaded assembly whose base type has the
            // entity among its generic arguments; with several matches, assembly order decides
            // which one applies.
            var entityBuilderType = AppDomain.CurrentDomain
                .GetAssemblies()
                .SelectMany(x => x.GetTypes().Where(m => typeof(IEntityBuilder).IsAssignableFrom(m)))
                .FirstOrDefault(t => t.BaseType?.GetGenericArguments().Contains(type) == true);
            
            // Activator needs a parameterless constructor. Columns mapped here are added first,
            // and properties whose names match them are skipped below, so the builder's definition
            // wins.
            if (entityBuilderType != null)
                (Activator.CreateInstance(entityBuilderType) as IEntityBuilder)?.MapEntity(builder);

            var createTableExpression = builder.Expression;

            // A primary key mapped by the entity builder suppresses this default; otherwise Id is
            // a string key whose default is a new GUID produced by the database.
            if (!createTableExpression.Columns.Any(c => c.IsPrimaryKey))
            {
                builder.WithColumn("Id").AsString().PrimaryKey().WithDefault(SystemMethods.NewGuid);
            }

            // Use reflection to determine expression.

            // Get the type properties.
            var typeProperties = type.GetProperties();

            // Check for nullability
            var isNullable = false;

            // Iterate over properties for TEntity.
            var properties = typeProperties.Where(x => createTableExpression.Columns.All(p => p.Name != x.Name))
                .Select(x => new FluentProperties { PropertyInfo = x })
                .Where(x => x.BaseEntity != "BaseEntity" && x.BaseEntity != "TSBaseEntity").ToList();
            // Example: for int? Count, Count gets AsInt32 and then Nullable; for string Name
            // without the attribute, Name becomes a nullable string of default size.
            foreach (var propertyInfo in properties)
            {
                var fieldType = propertyInfo.PropertyInfo.PropertyType;

                // if property type is nullable get the underlying type and set nullable flag
                var underlyingType = Nullable.GetUnderlyingType(propertyInfo.PropertyInfo.PropertyType);
                if (underlyingType != null)
                {
                    fieldType = underlyingType;
                    isNullable = true;
                }

                // only create a column for types we can handle
                if (_typeMapping.ContainsKey(fieldType))
                {
                    // Set column name from the property name.
                    builder.WithColumn(propertyInfo.PropertyInfo.Name);

                    // Set the type
                    if (fieldType == typeof(string))
                    {
                        // Set the mapping.
                        builder.AsString().Nullable();

                        // Set column size and nullable
                        if (propertyInfo.TsFluentMigratorAttribute != null)
                        {
                            // The attribute's size and nullability replace the defaults just set
                            // by AsString().Nullable().
                            builder.CurrentColumn.Size = propertyInfo.TsFluentMigratorAttribute.MaxLength;
                            builder.CurrentColumn.IsNullable = propertyInfo.TsFluentMigratorAttribute.Nullable;
                        }
                    }
                    else
                    {
                        // Applies the mapped column type to the column that WithColumn just
                        // started.
                        _typeMapping[fieldType](builder);
                    }
                    // Reset isNullable.
                    if (isNullable)
                        builder.Nullable();

                    isNullable = false;
                }
            }

            // Audit columns are added after all other columns. CreatedOnUtc, UpdateOnUtc and
            // Deleted match BaseModel, the timestamps default to the database's current UTC time,
            // and the user columns hold up to 255 characters.
            builder.WithColumn("CreatedOnUtc").AsDateTime2().NotNullable().WithDefault(SystemMethods.CurrentUTCDateTime)
                .WithColumn("UpdateOnUtc").AsDateTime2().NotNullable().WithDefault(SystemMethods.CurrentUTCDateTime)
                .WithColumn("Deleted").AsBoolean().NotNullable().WithDefaultValue(false)
                .WithColumn("CreatedBy").AsString(255).Nullable()
                .WithColumn("UpdatedBy").AsString(255).Nullable();
        }
    }
}
