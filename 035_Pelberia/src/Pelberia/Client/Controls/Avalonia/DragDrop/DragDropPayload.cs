/*
 * Pairs dragged data with the target that started the drag. The wrapper exposes that pair as an
 * IDataObject whose only advertised format is SynergyData.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using System.Collections.Generic;

namespace Pelberia.Client.Controls.Avalonia.DragDrop;

#nullable enable

public class DragDropPayload<TDragData> where TDragData : DragData
{
    public TDragData? DraggedData { get; set; }
    public IDragDropTarget? DragSource { get; set; }
}

public class DragDropPayloadWrapper<TDragData> : IDataObject where TDragData : DragData
{
    private readonly DragDropPayload<TDragData> _dragDropPayload;

    public DragDropPayloadWrapper(DragDropPayload<TDragData> dragDropPayload)
    {
        _dragDropPayload = dragDropPayload;
    }

    public IEnumerable<string> GetDataFormats()
    {
        yield return DragDropBehaviorBase<Control, TDragData>.SynergyDataFormatName;
    }

    /// <summary>
    /// Answers true for any format name, and Get returns the payload for any name. The format
    /// checks in DragDropBehaviorBase therefore pass for this object.
    /// </summary>
    public bool Contains(string dataFormat)
    {
        return true;
    }

    public string GetText()
    {
        return "";
    }

    /// <summary>
    /// No file names are offered, so file-drop handlers receive an empty list for these drags.
    /// </summary>
    public IEnumerable<string> GetFileNames()
    {
        yield break;
    }

    public object? Get(string dataFormat)
    {
        return _dragDropPayload;
    }
}
