/*
 * Entity for one localized string: a resource name and its value, tied to a language through
 * LanguageId.
 */
namespace Web.Framework.Common.Domain.Schema
{
    public class LocaleStringResources : BaseEntity
    {
        public LocaleStringResources()
        {
        }

        public string ResourceName { get; set; }
        public string ResourceValue { get; set; }
        public string LanguageId { get; set; }
    }
}
