/*
 * Matrix incident variant in which enabled bars show all border sides whenever selected, hovered
 * or focused, and the title colour switches by selection.
 */
using Pelberia.Client.Controls.Timeline.Styles;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Layout.Brushes;
using Pelberia.Client.Skia.Layout.Interfaces;
using Pelberia.Client.Skia.Services;

namespace Pelberia.Client.Controls.Timeline;

internal class MatrixIncidentView : IncidentView
{
    public MatrixIncidentView(IncidentViewModel dataContext, BorderSides borders, INativeHost host, BaseTimelineViewModel timeline) : base(dataContext, borders, host, timeline)
    {
    }

    protected override BorderSides GetBorderSidesForView()
    {
        // Disabled incidents get no border on hover or selection, unlike a playing clip below.
        if (Data.IsEnabled && (Data.IsSelected || Data.IsMouseOver || Data.IsFocused))
        {
            return BorderSides.All;
        }

        if (Data.IsInPlayingClip)
        {
            return BorderSides.All;
        }

        return BorderSides.None;
    }

    /// <summary>
    /// Re-evaluated when painting: light when selected, the disabled colour otherwise.
    /// </summary>
    protected override IBrush GetForegroundBrush() => new BrushProxy(() => Data.IsSelected ? LightForeground : DisabledForeground);
}
