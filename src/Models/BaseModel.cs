/*
 * Shared id, UTC creation and update times, and Deleted flag, matching MigrationManager's audit
 * columns.
 */
using System;

namespace Web.Framework.Common.Models
{
    public class BaseModel
    {
        public string Id { get; set; }
        public DateTime CreatedOnUtc { get; set; }
        public DateTime UpdateOnUtc { get; set; }
        public bool Deleted { get; set; }
    }
}
