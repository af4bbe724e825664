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
            var style = new Avalonia.Styling.Style(x => x.OfType<ToolTip>())
            {
                Setters =
                {
                    new Setter(Layoutable.MaxWidthProperty, mainWindow.PlatformImpl.MaxAutoSizeHint.Width),
                    new Setter(Layoutable.MaxHeightProperty, mainWindow.PlatformImpl.MaxAutoSizeHint.Height)
                }
            };
            // The style is added to this window only, so tooltips in other windows are not capped.
            mainWindow.Styles.Add(style);
        }
    }
}
