/*
 * Exercises the tagging templates folders pane in a headless editor whose server holds a folder
 * "folder2" with the document "template1". Each test signs in by handing the login dialog a
 * redirect with a code, then selects the templates panel. The first test adds a subfolder through
 * the name dialog, renames it, and drops a template row on its tree item. The second test checks
 * that a folder's scroll offset reaches the templates grid's restore behaviour.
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
using Pelberia.Editor.ViewModel.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;

using static Pelberia.Tests.EditorApp.MainWindowAfterSignInTests;

namespace Pelberia.Tests.EditorApp;

// The Tagging Templates folders pane: + names a folder under the picked one, a rename is stored,
// and a template row dropped on a folder is filed into it (all of it stood unjoined).
public class TaggingTemplatesFoldersTests
{
    [AvaloniaFact]
    public void Template_folders_take_new_folders_renames_and_dropped_rows()
    {
        using var editor = new SignedInEditor(signIn: false);
        // The folder is stored before sign-in, so the panel's folder tree can load it once the
        // login below completes.
        editor.Server.Keep(new global::LanvaLix.Editor.EditorFolder { Id = "folder2", Title = "Offense", ContentType = global::LanvaLix.Editor.EditorFolderContentType.TaggingTemplate,
            Created = DateTime.UtcNow, Content = [new global::LanvaLix.DocumentRef("template1")] });
        var login = editor.Dialogs.GetAllDialogs().OfType<IdentityServerLoginDialogViewModel>().Last();
        login.OnBrowserNavigated(new Uri(login.RedirectUri + "?code=signed-in"));
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        viewModel.TopLeftBottomPanelGroup.SelectedPanel = viewModel.TaggingTemplatesPanel;
        var panel = viewModel.TaggingTemplatesPanel;
        var folders = panel.TaggingTemplatesFolders;
        // This lambda yields null until the template row appears. The row is later expected to
        // file the id "template1", which is the one document in folder2.
        var row = RunUntil(() => panel.ItemsProxy.FirstOrDefault(r => r.Title == "Half court offense"))!;
        // Opening the pane and giving it a width lets its tree items be laid out. The item lookup
        // below skips items of zero width.
        panel.LayoutOptions.IsTaggingTemplatesFoldersExpanded = true;
        panel.LayoutOptions.TaggingTemplatesFoldersPaneWidth = new(300, false);
        folders.SelectedFolder = RunUntil(() => folders.GetFolder("folder2"));

        // The new folder goes under the folder picked just above, so the name dialog's result is
        // looked up among folder2's children.
        folders.AddNewFolderCommand!.Execute(null);
        var dialog = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<EnterFolderNameDialogViewModel>().FirstOrDefault())!;
        dialog.Name = "Drills";
        dialog.AcceptCommand.Execute(null);
        var added = RunUntil(() => folders.GetFolder("folder2")!.Folders.FirstOrDefault(f => f.Name == "Drills"))!;
        added.Name = "Set plays";
        // This lambda yields the folder only once the stored folder state's title is "Set plays",
        // so the rename has to reach the model data and not just the view model.
        Assert.NotNull(RunUntil(() => ((Pelberia.Data.EditorFolderState)added.Model.FolderState).Data.Title == "Set plays" ? added : null));

        var item = RunUntil(() => editor.Window.GetVisualDescendants().OfType<TreeViewItem>().FirstOrDefault(i => i.DataContext == added && i.Bounds.Width > 0))!;
        // Forced render ticks let the tree item's position settle before a point inside it is
        // translated to window coordinates.
        AvaloniaHeadlessPlatform.ForceRenderTimerTick(3);
        var point = item.TranslatePoint(new Point(10, 8), editor.Window)!.Value;
        // The payload carries the row as a selection from the panel itself, with no panel
        // descriptor.
        var data = new DragDropPayloadWrapper<ItemsSelectionData<TaggingTemplateRowViewModel>>(new() { DraggedData = new ItemsSelectionData<TaggingTemplateRowViewModel>(row, PanelDescriptor.None), DragSource = panel });
        // Enter, over and drop are raised in that order, as a real drag would raise them, all at
        // the same point with copy or move allowed.
        foreach (var type in new[] { RawDragEventType.DragEnter, RawDragEventType.DragOver, RawDragEventType.Drop })
            editor.Window.DragDrop(point, type, data, DragDropEffects.Copy | DragDropEffects.Move);

        // Filing the row into the folder must show in the stored content of the new subfolder, not
        // of folder2, which already held "template1".
        Assert.NotNull(RunUntil(() => ((Pelberia.Data.EditorFolderState)added.Model.FolderState).Data.Content?.Any(c => c.Id == "template1") == true ? added : null));
        Assert.Empty(editor.Errors);
    }

    // The templates list keeps its scroll position with the picked folder, as the edits' lists do.
    [AvaloniaFact]
    public void The_templates_list_scroll_follows_the_picked_folder()
    {
        using var editor = new SignedInEditor(signIn: false);
        editor.Server.Keep(new global::LanvaLix.Editor.EditorFolder { Id = "folder2", Title = "Offense", ContentType = global::LanvaLix.Editor.EditorFolderContentType.TaggingTemplate,
            Created = DateTime.UtcNow, Content = [new global::LanvaLix.DocumentRef("template1")] });
        var login = editor.Dialogs.GetAllDialogs().OfType<IdentityServerLoginDialogViewModel>().Last();
        login.OnBrowserNavigated(new Uri(login.RedirectUri + "?code=signed-in"));
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        viewModel.TopLeftBottomPanelGroup.SelectedPanel = viewModel.TaggingTemplatesPanel;
        var folders = viewModel.TaggingTemplatesPanel.TaggingTemplatesFolders;
        var folder = RunUntil(() => folders.GetFolder("folder2"))!;
        folders.SelectedFolder = folder;
        var grid = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Themes.Avalonia.Controls.GridView>().FirstOrDefault(g => g.Name == "TemplatesGrid"))!;
        // Single fails if the grid carries no scroll-restore behaviour or more than one.
        var restore = Avalonia.Xaml.Interactivity.Interaction.GetBehaviors(grid).OfType<Pelberia.Editor.View.Behaviors.RestoreVerticalScrollDataGridBehavior>().Single();

        folder.VerticalScrollOffset = 12;

        // This is checked right after the offset is set, with no waiting, so the offset is
        // expected to reach the behaviour at once.
        Assert.Equal(12, restore.VerticalScrollValue);
        Assert.Empty(editor.Errors);
    }
}
