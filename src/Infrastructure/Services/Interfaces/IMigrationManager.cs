using System.Reflection;
using FluentMigrator.Builders.Create;
using FluentMigrator.Builders.Create.Table;

namespace Web.Framework.Common.Infrastructure.Services.Interfaces
{
    public interface IMigrationManager
    {
        /// <summary>
        /// Method to build all migration entity
        /// </summary>
        void Run();

        /// <summary>
        /// Reverse Migration
        /// </summary>
        /// <param name="assembly"></param>
        void ReverseMigration(Assembly assembly);

        /// <summary>
        /// Create Table Using FluentMigrator
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="create"></param>
        void BuildTable<TEntity>(ICreateExpressionRoot create);

        /// <summary>
        /// Check if migration is pending
        /// </summary>
        /// <returns></returns>
        bool CheckPendingMigration();
    }
}
