/*
 * Drag-and-drop behavior whose target is the MainWindow the drop came from, either directly or as
 * the nearest ancestor of the source visual; otherwise null.
 */
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;

using Pelberia.Editor.Avalonia.Views;
using Pelberia.Editor.View.Behaviors;

namespace Pelberia.Editor.Behaviors;

public class MainWindowFileNamesDropBehavior : ItemsControlFileViewModelDragDropBehaviorBase<MainWindow>
{
    protected override MainWindow ResolveTarget(DragEventArgs e) =>
        e.Source as MainWindow ?? (e.Source as global::Avalonia.Visual)?.FindAncestorOfType<MainWindow>();
}
