/*
 * Collects Entity Framework mappings by reflection: each concrete TSDbModelBuilder in an assembly
 * loaded at call time is created and applied to the model, so one in an assembly not yet loaded is
 * missed.
 */
using System;
using System.Data.Entity;
using System.Linq;
using Web.Framework.Common.Infrastructure.Abstraction;

namespace Web.Framework.Common.Infrastructure.Configuration
{
    public static class ModelBuilderConfig
    {
        /// <summary>
        /// Runs every TSDbModelBuilder found in the loaded assemblies on the model.
        /// </summary>
        public static void RegisterModelBuilder(DbModelBuilder modelBuilder)
        {
            var builders = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(x => x.GetTypes().Where(m => typeof(TSDbModelBuilder).IsAssignableFrom(m) && !m.IsAbstract));
            // Activator.CreateInstance needs a public parameterless constructor on each builder.
            foreach (var builder in builders)
                ((TSDbModelBuilder)Activator.CreateInstance(builder)).OnModelCreating(modelBuilder);
        }
    }
}
