// Stand-in for DevExpress.Web and DevExpress.Web.Mvc (a commercial suite): the settings objects
// that the grid and editor helpers set, as plain objects; nothing renders them here.
namespace DevExpress.Web
{
    public enum Display
    {
        None,
        Static,
        Dynamic
    }

    public enum GridCommandButtonRenderMode
    {
        Default,
        Link,
        Image,
        Button
    }

    public class RequiredFieldValidationPattern
    {
        public bool IsRequired { get; set; }
    }

    public class ValidationSettings
    {
        public RequiredFieldValidationPattern RequiredField { get; } = new RequiredFieldValidationPattern();
        public Display Display { get; set; }
    }

    public class EditProperties
    {
        public ValidationSettings ValidationSettings { get; } = new ValidationSettings();
    }

    public class ButtonImageProperties
    {
        public string IconID { get; set; }
    }

    public class GridViewCommandButtonSettings
    {
        public GridCommandButtonRenderMode RenderMode { get; set; }
        public ButtonImageProperties Image { get; } = new ButtonImageProperties();
    }

    public class GridViewCommandButtonsSettings
    {
        public GridViewCommandButtonSettings EditButton { get; } = new GridViewCommandButtonSettings();
        public GridViewCommandButtonSettings DeleteButton { get; } = new GridViewCommandButtonSettings();
        public GridViewCommandButtonSettings NewButton { get; } = new GridViewCommandButtonSettings();
    }
}

namespace DevExpress.Web.Mvc
{
    public class EditorSettings
    {
        public EditProperties Properties { get; } = new EditProperties();
        public bool ShowModelErrors { get; set; }
    }

    public class TextBoxSettings : EditorSettings
    {
    }

    public class ComboBoxSettings : EditorSettings
    {
    }

    public class SpinEditSettings : EditorSettings
    {
    }

    public class GridViewSettings
    {
        public GridViewCommandButtonsSettings SettingsCommandButton { get; } = new GridViewCommandButtonsSettings();
    }
}
