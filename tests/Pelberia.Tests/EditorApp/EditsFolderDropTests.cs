/*
 * Drags the Practice reel row onto a folder tree item in a signed-in headless editor window, and
 * expects no recorded errors. It does this twice: in Custom Edits onto the Scouting folder, and in
 * Source Edits onto the root folder. The local Drop helper selects the target folder first, so the
 * row shows again in the panel only after the drop files it there.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Input.Raw;
using Avalonia.VisualTree;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.Panels.Folders;

using static Pelberia.Tests.EditorApp.MainWindowAfterSignInTests;

namespace Pelberia.Tests.EditorApp;

// An edit row dropped on a folder of the Custom Edits or Timelines folder tree is filed into that folder
// (on Desktop, taken out of every folder).
public class EditsFolderDropTests
{
    [AvaloniaFact]
    public void An_edit_row_dropped_on_a_folder_moves_into_it()
    {
        using var editor = new SignedInEditor();
        // Closes the first message box shown after sign-in before the panels are used.
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;

        Drop(viewModel.CustomEditsPanel, desktop => desktop.Folders.First(f => f.Name == "Scouting"));
        // Source Edits is made the selected panel so that its folder tree item can be found in the
        // window with a nonzero width.
        viewModel.TopLeftBottomPanelGroup.SelectedPanel = viewModel.SourceEditsPanel;
        Drop(viewModel.SourceEditsPanel, desktop => desktop);
        Assert.Empty(editor.Errors);

        void Drop<TRow>(EditsPanelBaseViewModel<TRow> panel, Func<FolderViewModel, FolderViewModel> folderOf) where TRow : EditRowBaseViewModel
        {
            var row = RunUntil(() => panel.ItemsProxy.FirstOrDefault(r => r.Title == "Practice reel"))!;
            panel.LayoutOptions.EditFoldersPaneWidth = new(300, false);
            var folder = folderOf(RunUntil(() => panel.EditsFolders.RootFolders.FirstOrDefault(f => f.Folders.Any()))!);
            panel.EditsFolders.RootFolders[0].IsExpanded = true;
            panel.EditsFolders.SelectedFolder = folder;
            // RunUntil waits for a non-null result, so this returns the string until the row has
            // left the list of the selected folder.
            Assert.NotNull(RunUntil(() => panel.ItemsProxy.Any(r => r.Title == "Practice reel") ? null : "not in the folder yet"));
            var item = RunUntil(() => editor.Window.GetVisualDescendants().OfType<TreeViewItem>().FirstOrDefault(i => i.DataContext == folder && i.Bounds.Width > 0))!;
            AvaloniaHeadlessPlatform.ForceRenderTimerTick(3);
            var point = item.TranslatePoint(new Point(10, 8), editor.Window)!.Value;
            var data = new DragDropPayloadWrapper<ItemsSelectionData<TRow>>(new() { DraggedData = new ItemsSelectionData<TRow>(row, PanelDescriptor.None), DragSource = panel });
            // Enter, over and drop go to the same point, in the order a real drag sends them.
            foreach (var type in new[] { RawDragEventType.DragEnter, RawDragEventType.DragOver, RawDragEventType.Drop })
                editor.Window.DragDrop(point, type, data, DragDropEffects.Copy | DragDropEffects.Move);

            Assert.NotNull(RunUntil(() => panel.ItemsProxy.FirstOrDefault(r => r.Title == "Practice reel")));
        }
    }
}
