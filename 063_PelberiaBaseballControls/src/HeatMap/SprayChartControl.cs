using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Pelberia.Baseball.Core.UIModel;

namespace Pelberia.Baseball.Controls.HeatMap;

/// <summary>
/// A base class for all spraychart control
/// </summary>
/// <typeparam name="TPitch"></typeparam>
/// <typeparam name="TPitchClass"></typeparam>
public class SprayChartControlBase<TPitch, TPitchClass> : HMPositionListBox
where TPitch : IMapAtBatEventEx
where TPitchClass : HMPitchClassBase<TPitch>
{
    /// <summary>
    /// Returns the area that was selected.
    /// </summary>
    /// <returns></returns>
    public Rect GetAreaSelection() => _sprayPresenter?.GetAreaSelection() ?? new Rect();

    
    /// <summary>
    /// Assigned by derived classes in OnApplyTemplate; stays null until then, so every member here
    /// checks it.
    /// </summary>
    protected SprayPitchesPresenterBase<TPitch, TPitchClass>? _sprayPresenter;

    /// <summary>
    /// Clean the current selection area and resets the selection
    /// </summary>
    public void CleanAreaSelection()
    {
        if (_sprayPresenter is null)
            return;
        // Clears the area and then redraws, so the cleared area disappears at once.
        _sprayPresenter.CleanSelectionArea();
        _sprayPresenter.InvalidateRenderer();
    }

    /// <summary>
    /// Gets the saved area selection and update the current selection.
    /// </summary>
    public void RestoreSavedAreaSelection()
    {
        if (_sprayPresenter is null)
            return;
        // Unlike CleanAreaSelection, no redraw is requested here.
        _sprayPresenter.GetSavedSelectionsArea();
    }
}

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
