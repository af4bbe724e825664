/*
 * Lets a drop target that expects ItemsSelectionData accept a single item. The item and its source
 * panel are wrapped in a one-element selection, and the target's own AcceptDrop does the work.
 */
using System.Threading.Tasks;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Events;

namespace Pelberia.Editor.ViewModel.Interfaces
{
    public static class IDragDropExtensionsWithItemsSelectionData
    {
        public static Task AcceptDrop<TData>(this IDragDropTarget<ItemsSelectionData<TData>> dragDropTarget, DropData dropData, TData data, PanelDescriptor sourcePanel)
        {
            return dragDropTarget.AcceptDrop(dropData, new ItemsSelectionData<TData>(new[] { data }, sourcePanel));
        }
    }
}
