/*
 * Holds one icon font name; MenuModel carries a list of these.
 */
namespace Web.Framework.Common.Models
{
    public class MenuIconModel
    {
        public string FontName { get; set; }
    }
}
