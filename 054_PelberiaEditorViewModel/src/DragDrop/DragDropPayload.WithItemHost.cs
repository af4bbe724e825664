/*
 * Carries one drag operation: the dragged data, where the drop is indicated, and the container
 * hosting the dragged item.
 */
using Pelberia.Editor.Model.Events;

namespace Pelberia.Editor.ViewModel.DragDrop
{
    public class DragDropPayload<TContainer, TDragData>
        where TDragData : DragData
    {
        public TDragData DraggedData { get; set; }

        public DropIndicationDetails DropDetails { get; set; }

        public TContainer DraggedItemHost { get; set; }
    }
}
