/*
 * Entity that records a plugin by a Name and a PluginName.
 */
namespace Web.Framework.Common.Domain.Schema
{
    public class Plugins : BaseEntity
    {
        public Plugins()
        {
        }

        public string Name { get; set; }
        public string PluginName { get; set; }
    }
}
