/*
 * Bundles what one drag operation carries: the dragged data, which must derive from DragData, the
 * drop indication details, and the drag source.
 */
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.ViewModel.DragDrop;
using Pelberia.Client.Controls.Avalonia.DragDrop;

namespace Pelberia.Editor.ViewModel.DragDrop;

public class DragDropPayload<TDragData>
    where TDragData : DragData
{
    public TDragData DraggedData { get; set; }

    public DropIndicationDetails DropDetails { get; set; }

    public IDragDropTarget DragSource { get; set; }
}
