/*
 * Models for plugin descriptions and installation state. PluginModel writes only Name, Plugin and
 * Description to JSON, while Path, Installed and PendingPlugin stay in memory. SystemPlugin groups
 * the installed plugins, the pending ones and those to uninstall.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Web.Framework.Common.Infrastructure.Models
{
    public class PluginModel
    {
        public string Name { get; set; }
        
        public string Plugin { get; set; }

        [JsonIgnore]
        public string Path { get; set; }

        public string Description { get; set; }

        [JsonIgnore]
        public bool Installed { get; set; }

        [JsonIgnore]
        public bool PendingPlugin { get; set; }
    }

    public class SystemPlugin
    {
        public SystemPlugin()
        {
            // Only Uninstall starts as an empty list; Installed and Pending stay null until
            // assigned.
            Uninstall = new List<PendingPlugin>();
        }
        public List<PluginModel> Installed { get; set; }

        public List<PendingPlugin> Pending { get; set; }

        public List<PendingPlugin> Uninstall { get; set; }
    } 

    public class PendingPlugin
    {
        public string Plugin { get; set; }
    }
}
