/*
 * Provides the Entity Framework context. Model creation lets ModelBuilderConfig register its
 * builders, then adds Menus and maps Logs to the Logs table. The constructor turns off the
 * initializer, lazy loading and proxies and sends generated SQL to debug output. Create builds a
 * new instance.
 */
using System.Data.Entity;
using Web.Framework.Common.Domain.Entity;
using Web.Framework.Common.Domain.Schema;
using Web.Framework.Common.Infrastructure.Configuration;

namespace Web.Framework.Common.Domain.Builders
{
    public class ModelDb : DbContext
    {
        private static ModelDb _modelDb;
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            ModelBuilderConfig.RegisterModelBuilder(modelBuilder);
            modelBuilder.Entity<Menus>();
            modelBuilder.Entity<Logs>().ToTable("Logs");
            base.OnModelCreating(modelBuilder);
        }

        /// <summary>
        /// Inisitalize ModelDB
        /// </summary>
        public ModelDb()
        {
            // A null initializer stops Entity Framework from creating or checking the schema on
            // first use.
            Database.SetInitializer<ModelDb>(null);
            Configuration.LazyLoadingEnabled = false;
            Configuration.ProxyCreationEnabled = false;
            Database.Log = s => System.Diagnostics.Debug.WriteLine(s);
        }

        /// <summary>
        /// ModelDB Initialize
        /// </summary>
        /// <returns></returns>
        public static ModelDb Create()
        {
            return new ModelDb();
        }
    }
}
