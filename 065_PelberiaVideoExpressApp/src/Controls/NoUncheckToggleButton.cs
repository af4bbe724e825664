/*
 * Toggle button that a click can check but never uncheck; once it is checked, clicks do nothing.
 */
namespace Pelberia.VideoExpress.App.Controls
{
    using Avalonia.Controls.Primitives;

    public class NoUncheckToggleButton : ToggleButton
    {
        protected override void Toggle()
        {
            if (this.IsChecked != true)
                base.Toggle();
        }
    }
}
