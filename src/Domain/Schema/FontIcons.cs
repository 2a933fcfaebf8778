/*
 * Entity holding a font name and an icon CSS class, plus CreatedBy from TSBaseEntity.
 */
namespace Web.Framework.Common.Domain.Schema
{
    public class FontIcons : TSBaseEntity
    {
        public FontIcons()
        {
        }

        public string FontName { get; set; }
        public string IconCss { get; set; }
    }
}
