/*
 * Ties the drag-drop base to a view type and a TItem selection payload, adding no behavior.
 */
using Avalonia.Controls;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Editor.Model.Events;

namespace Pelberia.Editor.View.Behaviors
{
    public abstract class ItemsControlDragDropBehavior<TView, TItem> : ItemsControlDragDropBehaviorBase<TView, ItemsSelectionData<TItem>>
    where TView:Control
    {
    }
}
