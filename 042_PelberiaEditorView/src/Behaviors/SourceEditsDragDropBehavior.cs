/*
 * Grid view drag and drop for source edit rows, using the generic base unchanged with
 * SourceEditRowViewModel as the item type.
 */
using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Input;
using Serilog;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Client.Controls.ShotChart.ViewModels;
using Pelberia.Editor.View.Controls;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.View.Behaviors
{
    public class SourceEditsDragDropBehavior : GridViewDragDropBehavior<SourceEditRowViewModel>
    {
    }
}
