using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.VisualTree;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Panels;

using static Pelberia.Tests.EditorApp.MainWindowAfterSignInTests;

namespace Pelberia.Tests.EditorApp;

// A tagging canvas's right-click menu, and the export of an edit's clips.
public class EditMenusAndExportTests
{
    // A right click on a tagging template's canvas opens the canvas menu (its hot keys, background and links).
    [AvaloniaFact]
    public void A_right_click_on_a_tagging_canvas_opens_its_menu()
    {
        using var editor = SignedIn();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        var item = editor.MenuItem("File", "New").Items.OfType<MenuItem>().Single(m => (string?)m.Header == Pelberia.Editor.ViewModel.Resources.Strings.TaggingTemplateMenu);
        item.Command!.Execute(item.CommandParameter);
        var pane = RunUntil(() => viewModel.TopRightPanelGroup.SelectedPanel as Pelberia.Editor.ViewModel.ViewModel.Panels.Content.TaggingTemplateViewModel)!;
        var canvas = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Client.Controls.Tagging.Components.TaggingCanvas>()
            .SelectMany(t => t.GetVisualDescendants().OfType<Pelberia.Client.Controls.Avalonia.BitmapViewPresenter>())
            .FirstOrDefault(p => p.Bounds.Width > 0 && p.ContextMenuProvider != null))!;

        Click(editor, canvas, MouseButton.Right);

        var menu = RunUntil(() => canvas.ContextMenuProvider.SkiaViewPresenterFrame.Children.OfType<Popup>().Select(p => p.Child).OfType<ContextMenu>().FirstOrDefault())!;
        Assert.Equal(["Display Hotkeys", "Background Color"], menu.Items.OfType<MenuItem>().Take(2).Select(i => (string?)i.Header));
        Assert.Empty(editor.Errors);
        pane.TaggingCanvas.Dispose();
    }

    // The export dialog's OK with Clips (MP4) starts the edit's export into the folder named under its location.
    [AvaloniaFact]
    public void OK_on_the_export_dialog_exports_the_edits_clips_into_its_folder()
    {
        using var editor = SignedIn();
        var pane = OpenPracticeReel(editor);
        var root = Directory.CreateTempSubdirectory("editor-export-").FullName;
        pane.ExportEditCommand.Execute(null);
        var export = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<ExportEditDialogViewModel>().FirstOrDefault())!;
        export.RootPath = root;
        var dialog = RunUntil(() => editor.Dialogs.GetCurrentNavigationItem()?.Dialog as Pelberia.Editor.View.Dialogs.ExportEditDialog)!;
        RunUntil(() => dialog.GetVisualDescendants().OfType<RadioButton>().FirstOrDefault(r => (string?)r.Content == "Clips (MP4)"))!.Command!
            .Execute(Pelberia.Editor.Model.Enums.ExportDestination.Editor);

        RunUntil(() => dialog.GetVisualDescendants().OfType<Button>().FirstOrDefault(b => (string?)b.Content == "OK" && b.Command?.CanExecute(null) == true))!.Command!.Execute(null);

        Assert.NotNull(RunUntil(() => Directory.Exists(Path.Combine(root, "Practice reel")) ? root : null));
        Assert.Empty(editor.Errors);
        Directory.Delete(root, true);
    }

    private static DynamicPaneViewModel OpenPracticeReel(SignedInEditor editor)
    {
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        var row = editor.Text("Practice reel")!;
        Click(editor, row);
        Click(editor, row);
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel)!;
        return RunUntil(() => pane.View?.IsInitialized == true ? pane : null)!;
    }

    private static SignedInEditor SignedIn()
    {
        var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        RunUntil(() => editor.Text("Practice reel"));
        return editor;
    }

    private static void Click(SignedInEditor editor, Visual target, MouseButton button = MouseButton.Left)
    {
        var point = target.TranslatePoint(new Point(target.Bounds.Width / 2, target.Bounds.Height / 2), editor.Window)!.Value;
        editor.Window.MouseMove(point);
        editor.Window.MouseDown(point, button);
        editor.Window.MouseUp(point, button);
        Avalonia.Threading.Dispatcher.UIThread.RunJobs();
    }
}
