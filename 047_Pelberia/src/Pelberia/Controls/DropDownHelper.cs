using Avalonia;

namespace Pelberia.Controls
{
    /// <summary>
    /// State a WatermarkDropDown attaches to itself when it is made (the Info attached property).
    /// </summary>
    public class DropDownHelper : AvaloniaObject
    {
        public static readonly AttachedProperty<DropDownHelper> InfoProperty =
            AvaloniaProperty.RegisterAttached<DropDownHelper, WatermarkDropDown, DropDownHelper>("Info");

        public static DropDownHelper GetInfo(AvaloniaObject obj) => obj.GetValue(InfoProperty);

        public static void SetInfo(AvaloniaObject obj, DropDownHelper value) => obj.SetValue(InfoProperty, value);
    }
}
