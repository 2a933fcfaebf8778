/*
 * Base entity that adds a CreatedBy field to those of BaseEntity.
 */
namespace Web.Framework.Common.Domain.Schema
{
    public class TSBaseEntity : BaseEntity
    {
        public string CreatedBy { get; set; }


        public TSBaseEntity() : base()
        {
        }
    }
}
