/*
 * Signs in a user whose scope gains tagging, then checks that the control panel's
 * FocusOpenedTaggingTemplateCommand can run and, with no tagging template open, switches the left
 * column's bottom group from Custom Edits to the Tagging Templates panel.
 */
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using Pelberia.Editor.View.Media;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Dialogs;

using static Pelberia.Tests.EditorApp.MainWindowAfterSignInTests;

namespace Pelberia.Tests.EditorApp;

// The left column's tab that the app names (a notification's button, the control panel's tagging action) comes to the front.
public class LeftColumnTabTests
{
    [AvaloniaFact]
    public void The_control_panels_tagging_action_with_no_template_open_brings_the_tagging_templates_tab_to_the_front()
    {
        using var editor = new SignedInEditor(signIn: false);
        // The scope is added to the server's user before sign-in completes, so the signed-in user
        // has tagging.
        editor.Server.Client.Security.Users.GetMeUser().Result.Result.Scope.Add("tagging");
        var login = editor.Dialogs.GetAllDialogs().OfType<IdentityServerLoginDialogViewModel>().Last();
        login.OnBrowserNavigated(new Uri(login.RedirectUri + "?code=signed-in"));
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        // Custom Edits is checked as the selected panel first, so the switch below is a real
        // change.
        Assert.Same(viewModel.CustomEditsPanel, viewModel.TopLeftBottomPanelGroup.SelectedPanel);

        var controlPanel = editor.Window.GetVisualDescendants().OfType<ControlPanel>().First().ViewModel;
        Assert.True(controlPanel.FocusOpenedTaggingTemplateCommand.CanExecute(null));
        controlPanel.FocusOpenedTaggingTemplateCommand.Execute(null);

        // The lambda yields the panel only once Tagging Templates is the selected panel.
        Assert.NotNull(RunUntil(() => viewModel.TopLeftBottomPanelGroup.SelectedPanel == viewModel.TaggingTemplatesPanel ? viewModel.TaggingTemplatesPanel : null));
        Assert.Empty(editor.Errors);
    }
}
