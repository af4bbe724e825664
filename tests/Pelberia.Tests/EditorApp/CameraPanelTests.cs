/*
 * Runs the signed-in editor against editor.Server with one recently completed SACS game kept on
 * it. Sign-in is held back so the camera scopes can be added to the user before the login
 * completes. The test then waits for the camera panel and selects it. RunUntil polls until the
 * game reaches the panel's items and its title shows as text in the window.
 */
using Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;
using Avalonia.Headless.XUnit;

using static Pelberia.Tests.EditorApp.MainWindowAfterSignInTests;

namespace Pelberia.Tests.EditorApp;

// The left column's Camera tab: the SACS games, for a user whose scopes open the camera panel.
public class CameraPanelTests
{
    [AvaloniaFact]
    public void The_camera_tab_of_a_user_with_the_camera_scopes_lists_the_recent_sacs_games()
    {
        var game = new Game
        {
            GameId = 8101, AltTitle = "Harbor City vs Bayside", Status = GameStatus.Completed,
            StartRecording = DateTime.UtcNow.AddDays(-2), StopRecording = DateTime.UtcNow.AddDays(-2).AddHours(2)
        };
        // signIn: false leaves the login dialog open, so the scopes below are in place when the
        // login completes.
        using var editor = new SignedInEditor(signIn: false);
        editor.Server.Keep(game);
        // Adds the scopes to the user object that the server's security client returns.
        editor.Server.Client.Security.Users.GetMeUser().Result.Result.Scope.AddRange(
            ["camera_panel", "api:sec:security:external-refresh-tokens-existence:read", "api:sec:security:external-refresh-tokens:write"]);
        var login = editor.Dialogs.GetAllDialogs().OfType<IdentityServerLoginDialogViewModel>().Last();
        // Navigating to the redirect uri with a code completes the login.
        login.OnBrowserNavigated(new Uri(login.RedirectUri + "?code=signed-in"));
        // The message box that appears after sign-in is dismissed with GoBack before the panels
        // are read.
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;

        var camera = RunUntil(() => viewModel.TopLeftBottomPanelGroup.Panels.OfType<SacsGamesPanelViewModel>().FirstOrDefault())!;
        viewModel.TopLeftBottomPanelGroup.SelectedPanel = camera;

        // Both the game's id in the panel's items and its AltTitle as window text are awaited.
        Assert.NotNull(RunUntil(() => camera.ItemsProxy.FirstOrDefault(g => g.GameId == 8101)));
        Assert.NotNull(RunUntil(() => editor.Text("Harbor City vs Bayside")));
        Assert.Empty(editor.Errors);
    }
}
