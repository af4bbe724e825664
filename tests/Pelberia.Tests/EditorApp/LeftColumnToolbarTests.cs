/*
 * Checks the left column's toolbar buttons and tip bubbles on a signed-in headless editor. One
 * test restores all tip bubbles and asks the IInfoBubbleProvider for the trial and
 * folders-expander kinds. One adds an asset straight into the Video Assets panel's non-public
 * source list, plays it with Enter, and deletes it with the trash button, which is checked by the
 * server's recorded Delete call. One makes the picked custom edit available offline and removes it
 * again, through buttons found by their tooltips.
 */
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.VisualTree;
using Pelberia.Editor;
using Pelberia.Editor.Infrastructure.Services.Media.Local;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Themes.Avalonia.Controls;

using static Pelberia.Tests.EditorApp.MainWindowAfterSignInTests;

namespace Pelberia.Tests.EditorApp;

// The left column's toolbars: Video Assets' open (Enter) and delete, the edits' offline buttons and trash tooltip.
public class LeftColumnToolbarTests
{
    // A signed-in user without the Max trial gets no trial tip bubble (the Timelines add button's).
    [AvaloniaFact]
    public void A_user_not_on_the_trial_gets_no_trial_tip_bubbles()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        var bubbles = DependencyResolver.Get<IInfoBubbleProvider>();
        // The harness hides the bubbles; Restore All (Help > Info Buttons) shows them again.
        bubbles.RestoreAll();

        Assert.Null(bubbles.TryGetInfoBubble(Pelberia.Editor.Model.Configuration.InfoBubbleKind.MaxTrialSourceEditsAddButton));
        // The folders expander bubble being present shows that RestoreAll took effect, so the null
        // above comes from the user and not from hidden bubbles.
        Assert.NotNull(bubbles.TryGetInfoBubble(Pelberia.Editor.Model.Configuration.InfoBubbleKind.EditsFoldersExpander));
        Assert.Empty(editor.Errors);
    }

    [AvaloniaFact]
    public void Enter_plays_the_picked_video_asset_and_the_trash_button_deletes_it()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        ((Pelberia.Data.Authentication.LoginTokenSet)DependencyResolver.Get<Pelberia.Data.IUserContext>().Current.Tokens).AccessTokenExpiresAt = DateTimeOffset.UtcNow.AddHours(1);
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        viewModel.TopLeftBottomPanelGroup.SelectedPanel = viewModel.VideoAssetsPanel;
        // A video asset of the servers in the panel's list (the list is handed it on the UI thread here).
        var asset = new AssetViewModel(new global::LanvaLix.Assets.Asset
        {
            Id = "asset1", AssetId = "asset1", Name = "Zone press", Created = DateTime.UtcNow, Uploaded = true,
            Source = global::LanvaLix.Assets.RecordingSource.ImportMP4
        }, DependencyResolver.Get<IAssetOperationsMonitor>());
        ((DynamicData.ISourceList<AssetViewModel>)typeof(Pelberia.Editor.ViewModel.Panels.PanelBaseViewModel<AssetViewModel>)
            .GetField("ItemsSourceList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!
            .GetValue(viewModel.VideoAssetsPanel)!).Edit(list => list.Add(asset));
        // The pattern yields the grid only once the asset's name shows in a visible TextBlock.
        var grid = RunUntil(() => editor.Text("Zone press") is { IsEffectivelyVisible: true } t ? t.FindAncestorOfType<DataGrid>() : null)!;
        // The asset's RecordingSource, ImportMP4, must be shown as text in the grid.
        Assert.NotNull(editor.Text("ImportMP4"));
        grid.SelectedIndex = 0;
        // The first row is picked and the grid focused, so the Enter key goes to it.
        grid.Focus();

        editor.Window.KeyPress(Key.Enter, RawInputModifiers.None, PhysicalKey.Enter, null);
        Assert.NotNull(RunUntil(() => asset.IsPlaying ? asset : null));

        var trash = grid.FindAncestorOfType<Pelberia.Editor.View.Panels.VideoAssetsPanel>()!.GetVisualDescendants().OfType<ImageButton>()
            .Single(b => b.Command != null && b.Command == viewModel.VideoAssetsPanel.DeleteFromSynergyCommand);
        Assert.NotNull(RunUntil(() => trash.IsEffectivelyEnabled ? trash : null));
        trash.Command!.Execute(null);
        // Accepting the confirmation with result 0 lets the delete go on; the server's recorded
        // calls must then hold a Delete with asset1 as its first argument.
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.AcceptWithDialogResult(0);

        Assert.NotNull(RunUntil(() => editor.Server.Calls.FirstOrDefault(c => c.Method == "Delete" && Equals(c.Args[0], "asset1")).Method));
        Assert.Empty(editor.Errors);
    }

    [AvaloniaFact]
    public void The_custom_edits_offline_buttons_make_the_picked_edit_available_offline_and_remove_it()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        var grid = RunUntil(() => editor.Text("Practice reel"))!.FindAncestorOfType<DataGrid>()!;
        var panel = grid.FindAncestorOfType<Pelberia.Editor.View.Panels.CustomerEditsPanel>()!;
        // Shown returns the one visible button whose tooltip is the given text, or null;
        // SingleOrDefault throws if two match.
        ImageButton? Shown(string tip) => panel.GetVisualDescendants().OfType<ImageButton>().SingleOrDefault(b => b.IsEffectivelyVisible && Equals(ToolTip.GetTip(b), tip));
        grid.SelectedIndex = 0;
        Avalonia.Threading.Dispatcher.UIThread.RunJobs();
        Assert.Null(Shown("Remove Offline"));
        // The trash button's tip counts the picked rows.
        Assert.Equal(1, panel.GetVisualDescendants().OfType<ImageButton>().Select(ToolTip.GetTip).OfType<int>().Single());

        // After Make Available Offline and then Remove Offline, the service must report edit1 as
        // not available offline, and the first button must show again.
        Shown("Make Available Offline")!.Command!.Execute(null);
        RunUntil(() => Shown("Remove Offline"))!.Command!.Execute(null);

        Assert.Equal(EditAvailableOfflineState.NotAvailableOffline, DependencyResolver.Get<IEditAvailableOfflineService>().GetEditAvailableOfflineState("edit1"));
        Assert.NotNull(RunUntil(() => Shown("Make Available Offline")));
        Assert.Empty(editor.Errors);
    }
}
