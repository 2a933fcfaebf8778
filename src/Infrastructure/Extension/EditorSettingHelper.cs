/*
 * Extensions that mark DevExpress MVC text box, combo box and spin edit settings as required, show
 * the validation message in a fixed place and show model-state errors. Each returns the same
 * settings object, as EditorSettings, for chaining.
 */
using DevExpress.Web;
using DevExpress.Web.Mvc;

namespace Web.Framework.Common.Infrastructure.Extension
{
    public static class EditorSettingHelper
    {
        public static EditorSettings AddValidation(this TextBoxSettings settings)
        {
            settings.Properties.ValidationSettings.RequiredField.IsRequired = true;
            // Static display keeps room for the error text at all times, so the layout does not
            // shift when an error appears.
            settings.Properties.ValidationSettings.Display = Display.Static;
            settings.ShowModelErrors = true;
            return settings;
        }
        public static EditorSettings AddValidation(this ComboBoxSettings settings)
        {
            settings.Properties.ValidationSettings.RequiredField.IsRequired = true;
            settings.Properties.ValidationSettings.Display = Display.Static;
            settings.ShowModelErrors = true;
            return settings;
        }
        public static EditorSettings AddValidation(this SpinEditSettings settings)
        {
            settings.Properties.ValidationSettings.RequiredField.IsRequired = true;
            settings.Properties.ValidationSettings.Display = Display.Static;
            settings.ShowModelErrors = true;
            return settings;
        }
    }
}
