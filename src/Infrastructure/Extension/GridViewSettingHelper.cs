/*
 * Switches a DevExpress grid's edit, delete and new command buttons to image rendering with fixed
 * icon IDs, and returns the same settings for chaining.
 */
using DevExpress.Web;
using DevExpress.Web.Mvc;

namespace Web.Framework.Common.Infrastructure.Extension
{
    public static class GridViewSettingHelper
    {
        /// <summary>
        /// Changes the settings in place, so calling it again gives the same result.
        /// </summary>
        public static GridViewSettings CustomButtonIcon(this GridViewSettings settings)
        {
            // In image mode a button shows the icon named by IconID, so each button sets both its
            // mode and its icon.
            settings.SettingsCommandButton.EditButton.RenderMode = GridCommandButtonRenderMode.Image;
            settings.SettingsCommandButton.EditButton.Image.IconID = "edit_customization_32x32";
            settings.SettingsCommandButton.DeleteButton.RenderMode = GridCommandButtonRenderMode.Image;
            settings.SettingsCommandButton.DeleteButton.Image.IconID = "dashboards_delete_svg_32x32";
            settings.SettingsCommandButton.EditButton.RenderMode = GridCommandButtonRenderMode.Image;
            settings.SettingsCommandButton.EditButton.Image.IconID = "edit_customization_32x32";
            settings.SettingsCommandButton.NewButton.RenderMode = GridCommandButtonRenderMode.Image;
            settings.SettingsCommandButton.NewButton.Image.IconID = "actions_add_32x32";
            return settings;
        }
    }
}
