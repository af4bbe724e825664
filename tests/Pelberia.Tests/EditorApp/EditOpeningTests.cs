using Avalonia;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Panels;

using static Pelberia.Tests.EditorApp.MainWindowAfterSignInTests;

namespace Pelberia.Tests.EditorApp;

// An edit opened as a user opens it, in the signed-in main window.
public class EditOpeningTests
{
    [AvaloniaFact]
    public void Double_clicking_a_custom_edit_opens_it_in_an_edit_pane()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        var row = RunUntil(() => editor.Text("Practice reel"))!;
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;

        var point = row.TranslatePoint(new Point(row.Bounds.Width / 2, row.Bounds.Height / 2), editor.Window)!.Value;
        editor.Window.MouseMove(point);
        for (var click = 0; click < 2; click++)
        {
            editor.Window.MouseDown(point, MouseButton.Left);
            editor.Window.MouseUp(point, MouseButton.Left);
        }

        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel);
        Assert.Equal("edit1", pane?.EditId);
        Assert.NotNull(RunUntil(() => pane!.IsInitialized ? pane : null));
        Assert.Empty(editor.Errors);
    }
}
