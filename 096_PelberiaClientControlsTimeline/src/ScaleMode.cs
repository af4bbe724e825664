/*
 * Timeline scale modes, with explicit numeric values 0 to 3.
 */
namespace Pelberia.Client.Controls.Timeline
{
    public enum ScaleMode
    {
        FreeScaling = 0,
        Fixed = 1,
        AutoScale = 2,
        NoMarkerLines = 3
    }
}
