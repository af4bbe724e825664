/*
 * A timeline view model for one sequencer group row. It builds an identity from the clip id or
 * title, adds clip notes to the description and computes insert positions around the row's clip.
 * SelectRowOnly sets a flag around the IsSelected assignment, and OnSelectedChanged checks that
 * flag to skip the base handler.
 */
using Avalonia.Media;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model;
using System;
using Pelberia.Client.Media;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.ViewModel.Panels;

internal sealed class SequencerRowViewModel
    : RowViewModel<CustomEditSequencerBridge.GroupKey>, IRowTimelineElement
{
    private bool _rowSelectionOnly;
    
    protected override string IdentityUniquePrefix => "S";
    /// <summary>
    /// When any link in the clip chain is null, the identity falls back to Title.
    /// </summary>
    public override string Identity => base.Identity + ";" + (Data.Clip?.Data?.CustomerClip?.Id ?? Data.Title);
    public override bool IsTitleItalic => Data.IsUngroupedRow;
    
    public SequencerRowViewModel(CustomEditSequencerBridge.GroupKey data) : base(data) { }

    /// <summary>
    /// Only to be called by <see cref="TimelineViewModel"/> for the currently selected row.
    /// </summary>
    public void SelectRowOnly(bool value)
    {
        // The flag is true only while this assignment runs, so base selection handling is skipped
        // for changes made here.
        _rowSelectionOnly = true;
        IsSelected = value;
        _rowSelectionOnly = false;
    
        
    }


    protected override void OnSelectedChanged(bool value) {
        if (_rowSelectionOnly) {
            return;
        }
        base.OnSelectedChanged(value);
    }

    public override System.Collections.Generic.IList<string> MultilineDescription {
        get {

            var original = base.MultilineDescription;
            // Ungrouped rows and null data keep the base lines without notes.
            if (Data == null || Data.IsUngroupedRow)
                return original;

            var notes = Data?.Clip?.Data?.CustomerClip?.Comments;
            if (notes == null)
                return original;
            original.Add("Notes: " + notes);
            

            return original;
        }
    }


    public InsertPosition GetBeforePosition()
    {
        // Order 3 gives Before(2).
        if (!Data.IsUngroupedRow)
            return Editor.Model.InsertPosition.Before(Data.Clip.Data.CustomerClip.Order - 1);
        else
            return Editor.Model.InsertPosition.BeforeAll;
    }


    public InsertPosition GetAfterPosition()
    {
        // This skips past the row's incidents: Order 3 with 2 incidents gives After(4).
        if (!Data.IsUngroupedRow)
            return Editor.Model.InsertPosition.After(Data.Clip.Data.CustomerClip.Order - 1 + Incidents.Count);
        else
            return GetAfterPositionForUngrouped();
    }

    private InsertPosition GetAfterPositionForUngrouped()
    {
        // With 3 incidents this gives After(2). An empty row falls back to BeforeAll.
        if (Incidents.Count != 0)
            return Editor.Model.InsertPosition.After(Incidents.Count - 1);
        return Editor.Model.InsertPosition.BeforeAll;
    }
}
