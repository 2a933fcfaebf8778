/*
 * Menu entry fields on top of BaseModel's id, timestamps and Deleted flag, plus lists of
 * controller names, action names, icons and other MenuModel entries, with a Sort number and a
 * Published flag.
 */
using System.Collections.Generic;

namespace Web.Framework.Common.Models
{
    public class MenuModel : BaseModel
    {
        public string Menu { get; set; }

        public string ControllerName { get; set; }

        public string ActionName { get; set; }

        public bool HasChild { get; set; }

        public string ParentMenuId { get; set; }

        public string MenuIcon { get; set; }

        public bool Published { get; set; }

        public int Sort { get; set; }

        public List<string> Controllers { get; set; }

        public List<string> Actions { get; set; }

        public List<MenuIconModel> MenuIcons { get; set; }

        public List<MenuModel> ParentMenu { get; set; }
    }
}
