using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Platform;
using Avalonia.Styling;

namespace Pelberia.Controls
{
    public static class ToolTipHack
    {
        /// <summary>
        /// Caps tooltip size at the platform's maximum auto-size hint, as this applies only to
        /// tooltips within this window.
        /// </summary>
        public static void InitHack(Window mainWindow)
        {
            //fix for https://github.com/AvaloniaUI/Avalonia/issues/4624
            // The largest size a window can take: the working area of its screen, in device
            // independent units.
            var screen = mainWindow.Screens.ScreenFromWindow(mainWindow) ?? mainWindow.Screens.Primary;
            if (screen == null)
                return;
            var maxAutoSizeHint = screen.WorkingArea.Size.ToSize(screen.Scaling);
            var style = new Avalonia.Styling.Style(x => x.OfType<ToolTip>())
            {
                Setters =
                {
                    new Setter(Layoutable.MaxWidthProperty, maxAutoSizeHint.Width),
                    new Setter(Layoutable.MaxHeightProperty, maxAutoSizeHint.Height)
                }
            };
            // The style is added to this window only, so tooltips in other windows are not capped.
            mainWindow.Styles.Add(style);
        }
    }
}
