/*
 * Drag-and-drop payload holding selected items of one type and the panel they came from.
 */
using Pelberia.Client.Controls.Avalonia.DragDrop;
using System.Linq;

namespace Pelberia.Editor.Model.Events;

public class ItemsSelectionData<TData> : DragData
{
    public TData[] Items { get; }
    public PanelDescriptor SourcePanel { get; }
    /// <summary>
    /// True for a null or zero-length array; an array holding one null item still counts as not
    /// empty.
    /// </summary>
    public bool IsEmpty =>
        Items == null ||
        !Items.Any();

    /// <summary>
    /// Wraps a single item in a one-element array, so Items is never null on this path.
    /// </summary>
    public ItemsSelectionData(TData item, PanelDescriptor sourcePanel) :
        this(new[] { item }, sourcePanel)
    {
    }

    public ItemsSelectionData(TData[] items, PanelDescriptor sourcePanel)
    {
        Items = items;
        SourcePanel = sourcePanel;
    }
}
