/*
 * Entity for a language, holding only a name beyond the BaseEntity fields.
 */
namespace Web.Framework.Common.Domain.Schema
{
    public class Languages : BaseEntity
    {
        public Languages()
        {
        }
        public string Name { get; set; }
    }
}
