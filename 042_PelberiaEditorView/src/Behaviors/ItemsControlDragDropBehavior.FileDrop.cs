/*
 * File-drop behavior usable on any control, with no typed items.
 */
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Editor.Model.Events;
using Avalonia.Controls;

namespace Pelberia.Editor.View.Behaviors
{
    public class ItemsControlDragDropBehavior : ItemsControlFileViewModelDragDropBehaviorBase<Control>
    {
    }
}
