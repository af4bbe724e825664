/*
 * Code-behind for a panel of source edit rows, which loads its markup and then adds a
 * drag-and-drop behavior to the Folders tree that accepts dragged selections of those rows.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.View.Behaviors;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.View.Panels;

public partial class SourceEditsPanel : EditsPanelBase<SourceEditRowViewModel>
{
    public SourceEditsPanel()
    {
        // This must run before FindControl, because the Folders control exists only once the
        // markup is loaded.
        InitializeComponent();
        // Timeline rows dropped on a folder are filed into it.
        this.FindControl<FoldersPanel>("Folders")!.AddDragDropBehavior<TreeView, ItemsSelectionData<SourceEditRowViewModel>>(new SourceEditsFolderDropBehavior());
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
