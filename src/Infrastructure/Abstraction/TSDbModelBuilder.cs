using System.Data.Entity;

namespace Web.Framework.Common.Infrastructure.Abstraction
{
    /// <summary>
    /// A set of Entity Framework mappings that ModelBuilderConfig adds to ModelDb's model.
    /// </summary>
    public abstract class TSDbModelBuilder
    {
        public virtual void OnModelCreating(DbModelBuilder modelBuilder)
        {
        }
    }
}
