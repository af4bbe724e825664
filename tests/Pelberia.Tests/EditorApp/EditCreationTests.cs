using Pelberia.Editor;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs;
using Avalonia.Headless.XUnit;

using static Pelberia.Tests.EditorApp.MainWindowAfterSignInTests;

namespace Pelberia.Tests.EditorApp;

// New edits as the File menu makes them, in the signed-in main window.
public class EditCreationTests
{
    [AvaloniaFact]
    public void File_new_custom_edit_asks_a_name_refuses_an_empty_one_and_opens_the_named_edit_where_chosen()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        RunUntil(() => editor.Text("Practice reel"));
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;

        // File > New > Custom edit.
        DependencyResolver.Container.GetService<AppMenuViewModel>().FileCreateCustomEditCommand.Execute(null);

        var dialog = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<EnterEditNameViewModel>().FirstOrDefault())!;
        Assert.True(dialog.IsOpenToVisible);
        Assert.False(dialog.AcceptCommand.CanExecute(null));
        dialog.Name = "Zone press";
        dialog.SetSelectedPlacementCommand.Execute(PanelPlacement.BottomLeft).Subscribe();
        Assert.True(dialog.AcceptCommand.CanExecute(null));
        dialog.AcceptCommand.Execute(null);

        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel);
        Assert.Equal("Zone press", pane!.Header.Title);
        Assert.Empty(editor.Errors);
    }
}
