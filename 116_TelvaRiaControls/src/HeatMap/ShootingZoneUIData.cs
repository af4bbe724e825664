/*
 * Holds layout and styling values for a shooting zone's view: a transform angle, two orientations,
 * a margin, a default font size, a second border thickness and a flag that hides a
 * semi-transparent background.
 */
using Avalonia;
using Avalonia.Layout;
using Avalonia.Media;

namespace TelvaRia.Controls.HeatMap
{
    public class ShootingZoneUIData
    {
        public double LayoutTransformAngle { get; set; }
        public global::Avalonia.Layout.Orientation Orientation { get; set; }
        public global::Avalonia.Layout.Orientation Orientation2 { get; set; }
        public global::Avalonia.Thickness Margin { get; set; }
        public double DefaultFontSize { get; set; }
        public global::Avalonia.Thickness Border2Thickness { get; set; }
        public bool HideSemiTransparentBackground { get; set; }
    }
}
