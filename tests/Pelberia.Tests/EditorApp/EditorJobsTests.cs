using Avalonia;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Dialogs;

using static Pelberia.Tests.EditorApp.MainWindowAfterSignInTests;

namespace Pelberia.Tests.EditorApp;

// The Editor's jobs as a user runs them in the signed-in main window, by its own controls.
public class EditorJobsTests
{
    [AvaloniaFact]
    public void Pressing_a_tab_of_the_left_column_shows_its_panel()
    {
        using var editor = SignedIn();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;

        Click(editor, editor.Text("Timelines")!);

        Assert.Same(viewModel.SourceEditsPanel, viewModel.TopLeftBottomPanelGroup.SelectedPanel);
        Assert.Empty(editor.Errors);
    }

    // The program signed in, its new user's notice closed and the custom edits shown.
    private static SignedInEditor SignedIn()
    {
        var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        RunUntil(() => editor.Text("Practice reel"));
        return editor;
    }

    private static void Click(SignedInEditor editor, Visual target)
    {
        var point = target.TranslatePoint(new Point(target.Bounds.Width / 2, target.Bounds.Height / 2), editor.Window)!.Value;
        editor.Window.MouseMove(point);
        editor.Window.MouseDown(point, MouseButton.Left);
        editor.Window.MouseUp(point, MouseButton.Left);
        Avalonia.Threading.Dispatcher.UIThread.RunJobs();
    }
}
