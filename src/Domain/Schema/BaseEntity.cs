using System;

namespace Web.Framework.Common.Domain.Schema
{
    /// <summary>
    /// The key and audit columns every table gets; MigrationManager adds their columns itself.
    /// </summary>
    public class BaseEntity : IBaseEntity
    {
        public string Id { get; set; }
        public DateTime CreatedOnUtc { get; set; }
        public DateTime UpdateOnUtc { get; set; }
        public bool Deleted { get; set; }
        public string CreatedBy { get; set; }
        public string UpdatedBy { get; set; }
    }
}
