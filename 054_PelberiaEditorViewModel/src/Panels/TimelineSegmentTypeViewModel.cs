/*
 * Wraps a segment type model so that Name and Color edits write straight into it and raise
 * property change notifications, which the selection tab watches to save changes.
 */
using System.ComponentModel;
using ReactiveUI;
using Pelberia.Data;


namespace Pelberia.Editor.ViewModel.Panels;

public class TimelineSegmentTypeViewModel : ReactiveObject
{
    public SegmentTypeGenericModel Model { get; }

    public string Color
    {
        get => Model.Color;
        set
        {
            Model.Color = value;
            this.RaisePropertyChanged(nameof(Color));
        }
    }

    public string Name
    {
        get => Model.Name;
        set
        {
            Model.Name = value;
            this.RaisePropertyChanged(nameof(Name));
        }
    }

    public TimelineSegmentTypeViewModel(SegmentTypeGenericModel segmentType)
    {
        Model = segmentType;
    }
}
