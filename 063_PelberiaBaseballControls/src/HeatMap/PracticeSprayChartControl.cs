using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Pelberia.Baseball.Core.UIModel;

namespace Pelberia.Baseball.Controls.HeatMap;

// SprayChartControlBase<TPitch, TPitchGroup> (area selection, zoom and the presenter) stands in SprayChartControlBase.cs.

/// <summary>
/// A control that displays all pitches and shows heat maps of the position of the pitches in the strike zone
/// Selection of pitch groups and area are allowed
/// </summary>
public class PracticeSprayChartControl : SprayChartControlBase<IPracticeAtBatEventEx, HMPracticePitchGroup>
{
    /// <summary>
    /// Restores the selection by selecting the pitches and the area.
    /// SelectedItems is updated.
    /// </summary>
    /// <param name="pitches"></param>
    /// <param name="rect"></param>
    public void RestoreSelection(IPracticeAtBatEventEx[] pitches, Rect rect)
    {
        // Before the template is applied this does nothing, and the selection is lost.
        _sprayPresenter?.RestoreSelection(pitches, rect);
    }

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        // Set before base.OnApplyTemplate so base handling already sees the presenter; Get throws
        // if the template has no part named "sprayPresenter".
        _sprayPresenter = e.NameScope.Get<PracticeSprayChartPitchesPresenter>("sprayPresenter");
        base.OnApplyTemplate(e);
    }
}
