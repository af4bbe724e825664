/*
 * Draws a tag as a filled box with a centered label on top, and reports its size from the measured
 * text width plus fixed padding.
 */
using Pelberia.Client.Controls.Timeline.Styles;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Layout.Interfaces;
using SkiaSharp;

namespace Pelberia.Client.Controls.Timeline.Views;

public class IncidentTooltipTagView : Grid, IMeasurable
{
    private Label _tagLabel;

    private const int HorizontalTotalPadding = 16;
    public const int Height = 20;

    public IncidentTooltipTagView(string tag)
    {
        _tagLabel = new Label
        {
            ForegroundBrush = TimelineStyles.TooltipTagBoxForeground,
            HorizontalAlignment = Alignment.Center,
            TextSize = TimelineStyles.TooltipContentTextSize,
            Text = tag
        };
        var box = new Box
        {
            Fill = TimelineStyles.TooltipTagBoxBackground
        };

        // The box is added before the label so the text sits over the background.
        AddView(box);
        AddView(_tagLabel);
    }
    
    /// <summary>
    /// Text is measured within the available width minus 16, and 16 is then added back; e.g. text
    /// 40 wide gives a size of 56×20.
    /// </summary>
    public SKSize Measure(SKSize available)
    {
        return new SKSize(
            _tagLabel.CalculateRenderedTextWidth(SKRect.Create(SKPoint.Empty,
                available - new SKSize(HorizontalTotalPadding, 0))) + HorizontalTotalPadding, Height);
    }
}
