/*
 * Moves a window so it sits centred within the primary screen's working area, and does nothing
 * when no primary screen exists.
 */
namespace Pelberia.VideoExpress;

using Avalonia.Controls;

internal static class AppExtensions
{
    internal static void CenterOnScreen(this Window window)
    {
        if(window.Screens.Primary == null)
        {
            return;
        }

        // Half the spare width becomes x: a 1920-wide area and an 800-wide client give 560.
        double h = window.Screens.Primary.WorkingArea.Width - window.ClientSize.Width;
        if(h < 0)
        {
            h = 0;
        }
        double v = window.Screens.Primary.WorkingArea.Height - window.ClientSize.Height;
        if(v < 0)
        {
            v = 0;
        }
        window.Position = new(
            (int)System.Math.Round(h / 2),
            (int)System.Math.Round(v / 2));
    }
}
