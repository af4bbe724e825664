/*
 * Holds one item's editable state as a ReactiveUI object: every property except Title and
 * UISettings raises a change notification through RaiseAndSetIfChanged, and only when the new
 * value differs from the stored one.
 */
using ReactiveUI;
using Pelberia.Core.HeatMap;
using Point = Avalonia.Point;
using PositionT = Avalonia.RelativePoint;

namespace Pelberia.Baseball.App.Test;
public class DataItem : ReactiveObject
{
    /// <summary>
    /// The parent object given here is stored unchanged as UISettings.
    /// </summary>
    public DataItem(object parent)
    {
        this.UISettings = parent;
    }

    /// <summary>
    /// Plain auto-property, so bindings are not told when Title changes.
    /// </summary>
    public string Title { get; set; }

    private int _sizeIndex;
    public int SizeIndex { get => _sizeIndex; set { this.RaiseAndSetIfChanged(ref _sizeIndex, value); } }

    private Point _position;
    public Point Position { get => _position; set { this.RaiseAndSetIfChanged(ref _position, value); } }
    
    private Point _endPosition;
    public Point EndPosition { get => _endPosition; set { this.RaiseAndSetIfChanged(ref _endPosition, value); } }
    
    private int _typeIndex;
    public int TypeIndex { get => _typeIndex; set { this.RaiseAndSetIfChanged(ref _typeIndex, value); } }

    private HMCell _cell;
    public HMCell Cell { get => _cell; set { this.RaiseAndSetIfChanged(ref _cell, value); } }

    private HMCell _visualcell;
    public HMCell VisualCell { get => _visualcell; set { this.RaiseAndSetIfChanged(ref _visualcell, value); } }


    private PositionT _visualPosition;
    /// <summary>
    /// Unlike Position and VisualEndPosition, this uses Avalonia's RelativePoint, so it carries a
    /// unit as well as coordinates.
    /// </summary>
    public PositionT VisualPosition { get => _visualPosition; set { this.RaiseAndSetIfChanged(ref _visualPosition, value); } }
    
    private Point _visualEndPosition;
    public Point VisualEndPosition { get => _visualEndPosition; set { this.RaiseAndSetIfChanged(ref _visualEndPosition, value); } }


    public object UISettings { get; set; }
}
