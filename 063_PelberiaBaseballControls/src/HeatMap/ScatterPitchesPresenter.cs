/*
 * Draws each visible group's pitches as dots and answers the base presenter's selection queries.
 * Drawing and hit testing use the same pixel mapping, pitch VisualPosition scaled to DesiredSize,
 * so a selection matches what is on screen.
 */
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Media;
using Pelberia.Baseball.Core.UIModel;

namespace Pelberia.Baseball.Controls.HeatMap;

/// <summary>
/// The strike zone's pitches as dots at their pitch location, coloured by pitch type: disabled
/// pitches faded, and while any pitch is selected the others dimmed and the selected ones ringed.
/// </summary>
public class ScatterPitchesPresenter : MultiGamePitchesPresenter
{
    private static readonly IBrush DefaultFill = Brushes.LightGray;
    private static readonly Pen SelectedStroke = new(Brushes.Black, 1.5);

    protected override void RenderPitches(DrawingContext context)
    {
        var groups = PitchGroups.Where(g => g.IsVisible).ToArray();
        // Only enabled selected pitches count, so a selection holding only disabled pitches dims
        // nothing.
        var hasSelection = groups.Any(g => g.VisiblePitches.Any(p => !p.IsDisabled && p.IsSelected));
        // For example, a width of 10 and Thickness 1.2 give a radius of 6.
        var radius = PitchSize.Width / 2 * Thickness;

        foreach (var group in groups)
        {
            // Disabled pitches are drawn first and selected ones last, so selected dots sit on
            // top.
            foreach (var pitch in group.VisiblePitches.OrderBy(p => !p.IsDisabled).ThenBy(p => p.IsSelected))
            {
                var brush = group.UISettings?.PitchTypeToBrush(pitch.AtBatEvent.PitchType) ?? DefaultFill;
                var center = pitch.VisualPosition.ToPixels(DesiredSize);
                using (context.PushOpacity(pitch.IsDisabled || (hasSelection && !pitch.IsSelected) ? 0.5 : 1))
                {
                    context.DrawEllipse(brush, pitch.IsSelected && hasSelection ? SelectedStroke : null, center, radius, radius);
                }
            }
        }
    }

    protected override SelectionSettings GetSelectionSettings()
    {
        // The pointer's hit rectangle is one scaled dot centred on the point; a 12 by 12 size
        // spans 6 each way.
        var size = PitchSize * Thickness;
        return new SelectionSettings
        {
            GetPitchPositionForSelection = p => p.VisualPosition.ToPixels(DesiredSize),
            GetSelectionRectFromPointerPoint = p => new Rect(p, size).Translate(new Vector(-size.Width / 2, -size.Height / 2)),
            GetGroupsForPoint = (_, _) => PitchGroups.Where(g => g.IsVisible),
            GetGroupsForManySelections = _ => PitchGroups.Where(g => g.IsVisible).SelectMany(g => g.VisiblePitches),
        };
    }

    protected override List<IAtBatEventEx> GetPitchesFromSelection(Rect area)
    {
        var settings = GetSelectionSettings();
        // Keeps every visible pitch whose centre falls in the area, disabled ones included.
        return settings.GetGroupsForManySelections(area).Where(p => area.Contains(settings.GetPitchPositionForSelection(p))).ToList();
    }
}
