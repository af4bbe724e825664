using System.Reactive;
using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Avalonia.LogicalTree;
using Duende.IdentityModel.OidcClient.Browser;
using LanvaLix;
using LanvaLix.Security;
using Pelberia.Client;
using Pelberia.Data;
using Pelberia.Data.Authentication;
using Pelberia.Data.Storage;
using Pelberia.Data.Web;
using Pelberia.Editor;
using Pelberia.Editor.App.AppCode;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Avalonia.Views;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.LocalData;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.Services;
using Pelberia.Tests.Client;
using Sport = LanvaLix.Sport.Sport;
using League = LanvaLix.Sport.League;

using static Pelberia.Tests.VideoExpress.LoginViewModelTests;

namespace Pelberia.Tests.EditorApp;

public class MainWindowAfterSignInTests
{
    [AvaloniaFact]
    public void Signing_in_loads_the_main_window_panes()
    {
        using var editor = new SignedInEditor();

        // Signed in, the dialog closes and the new user's hotkeys notice opens over the main window.
        var notice = Assert.IsType<MessageBoxViewModel>(RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault()));
        Assert.StartsWith("We've merged Single Key and Combo Key hotkey defaults", notice.Message);
        // The sign-in dialog's close may still be queued as the notice opens.
        Assert.IsType<MainWindowViewModel>(Assert.Single(RunUntil(() => editor.Dialogs.GetAllDialogs().Where(d => d != notice).ToList() is { Count: 1 } left ? left : null) ?? editor.Dialogs.GetAllDialogs().Where(d => d != notice)));
        notice.GoBack();

        // The main window's left column holds its four panes and shows the user's custom edits.
        var window = editor.Window;
        Assert.True(window.IsVisible);
        var viewModel = Assert.IsType<MainWindowViewModel>(window.DataContext);
        Assert.Same(viewModel.CustomEditsPanel, viewModel.TopLeftBottomPanelGroup.SelectedPanel);
        Assert.NotNull(RunUntil(() => editor.Text("Practice reel")));
        // A saved edit's row shows its name upright, without the unsaved edit's asterisk.
        var name = editor.Text("Practice reel")!;
        Assert.Equal(Avalonia.Media.FontStyle.Normal, name.FontStyle);
        Assert.DoesNotContain(((Panel)name.Parent!).Children.OfType<TextBlock>(), t => t.Text == "*" && t.IsVisible);
        Assert.All(new[] { "Timelines", "Video Assets", "Tagging Templates", "Custom Edits" }, tab => Assert.NotNull(editor.Text(tab)));
        Assert.Empty(editor.Errors);
    }

    // The hotkeys notice is Markdown: its message box shows it through the Markdown viewer, not as plain text with its asterisks.
    [AvaloniaFact]
    public void The_hotkeys_notice_shows_its_message_as_markdown()
    {
        using var editor = new SignedInEditor();
        var notice = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!;
        var box = RunUntil(() => editor.Window.OwnedWindows.OfType<Pelberia.Editor.View.Views.Dialogs.MessageBox>().FirstOrDefault())!;

        Assert.True(box.GetVisualDescendants().OfType<Markdown.Avalonia.MarkdownScrollViewer>().Single().IsVisible);
        Assert.DoesNotContain(box.GetVisualDescendants().OfType<TextBlock>(), t => t.IsEffectivelyVisible && t.Text?.Contains("**Reset**") == true);
        notice.GoBack();
        Assert.Empty(editor.Errors);
    }

    [AvaloniaFact]
    public void A_message_raised_before_the_main_window_is_up_shows_once_it_is_and_one_raised_after_at_once()
    {
        // Messages are held until the interface loads, as at the program's start.
        EventManagerExtensions.UILoaded = false;
        Action<string, string>? showMessage = null;
        using var editor = new SignedInEditor(container =>
        {
            showMessage = container.GetService<Action<string, string>>();
            showMessage("Data Folder", "The data folder could not be read.");
        }, signIn: false);
        MessageBoxViewModel? Shown(string message) => RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault(m => m.Message == message));

        // The held message shows over the sign-in dialog once the main window is up.
        var held = Shown("The data folder could not be read.");
        Assert.Equal("Data Folder", held?.Title);
        held!.GoBack();
        showMessage!("Update", "An update is ready.");
        Assert.Equal("Update", Shown("An update is ready.")?.Title);
        Assert.Empty(editor.Errors);
    }

    [AvaloniaFact]
    public void The_menu_opens_the_deleted_edits_whats_new_and_messages_panes_beside_the_player()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Text("Practice reel"));
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;

        editor.MenuItem("View", "Deleted Edits").Command!.Execute(null);

        Assert.NotNull(RunUntil(() => editor.Text("Old drill")));
        var deleted = Assert.IsType<DeletedEditsPaneViewModel>(viewModel.TopRightPanelGroup.SelectedPanel);
        // Choosing the deleted edit in its grid enables Restore Edit.
        editor.Window.GetVisualDescendants().OfType<DataGrid>().Single(g => g.Name == "DeletedEditsGridView").SelectedIndex = 0;
        Dispatcher.UIThread.RunJobs();
        Assert.True(deleted.RestoreCommand.CanExecute(null));
        // The pane's Restore Edit button shows its glyph and restores the chosen edit.
        var restore = editor.Window.GetVisualDescendants().OfType<Pelberia.Themes.Avalonia.Controls.ImageButton>().Single(b => b.Command == deleted.RestoreCommand);
        Assert.NotEmpty(restore.GetVisualDescendants().OfType<Avalonia.Controls.Shapes.Path>());
        restore.Command!.Execute(null);
        Assert.Equal(["edit0"], (IEnumerable<string>)RunUntil(() => editor.Server.Calls.ToList().FirstOrDefault(c => c.Method == "RestoreMyEdits").Args)![0]);

        editor.MenuItem("Help", "What's New").Command!.Execute(null);

        Assert.IsType<LearningPaneViewModel>(RunUntil(() => viewModel.TopRightPanelGroup.SelectedPanel as LearningPaneViewModel));
        Assert.Equal(2, viewModel.TopRightPanelGroup.Panels.Count);
        editor.MenuItem("View", "Messages").Command!.Execute(null);
        Assert.IsType<Pelberia.Editor.ViewModel.Panels.Messaging.MessagesPaneViewModel>(RunUntil(() => viewModel.TopRightPanelGroup.SelectedPanel as Pelberia.Editor.ViewModel.Panels.Messaging.MessagesPaneViewModel));
        editor.MenuItem("View", "Deleted Edits").Command!.Execute(null);
        Assert.IsType<DeletedEditsPaneViewModel>(viewModel.TopRightPanelGroup.SelectedPanel);
        Assert.Equal(3, viewModel.TopRightPanelGroup.Panels.Count);
        var panes = editor.Window.GetVisualDescendants().OfType<Pelberia.Editor.View.Controls.DockPaneGroup>().Single(g => g.DataContext == viewModel.TopRightPanelGroup).Panes;
        Assert.Equal(viewModel.TopRightPanelGroup.Panels, panes.Select(p => p.ViewModel));
        Assert.Empty(editor.Errors);
    }

    // The main window's status bar shows the disk usage (the drive's free space, its flyout's Imports, Exports and
    // Video Cache) and the offline indicator's icon for the web service's state.
    [AvaloniaFact]
    public void The_status_bar_shows_the_disk_usage_and_the_offline_indicator()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Text("Practice reel"));

        var disk = editor.Window.GetVisualDescendants().OfType<Pelberia.Editor.View.Controls.DiskUsageStats>().Single();
        var usage = Assert.IsType<Pelberia.Editor.ViewModel.Tools.DiskUsageStatsViewModel>(disk.DataContext);
        Assert.NotNull(RunUntil(() => usage.DiskUsage.FreeSpaceOnDisk.HasValue ? disk : null));
        Assert.Equal(["Imports", "Exports", "Video Cache"], usage.DiskSpaceDetails.Select(d => d.Title));
        var indicator = editor.Window.GetVisualDescendants().OfType<Pelberia.Editor.View.Controls.OfflineIndicator>().Single();
        var online = Assert.IsType<Pelberia.Editor.ViewModel.Tools.OfflineIndicatorViewModel>(indicator.DataContext).IsOnline;
        Assert.Equal(DependencyResolver.Get<IOnline>().IsConnected, online);
        var shown = indicator.GetVisualDescendants().OfType<Grid>().Where(g => g.IsVisible && ToolTip.GetTip(g) is string).Select(ToolTip.GetTip);
        Assert.Equal([online ? "Online" : "Offline"], shown);
        Assert.Empty(editor.Errors);
    }

    // Outside public builds the status bar shows the frame rate that the frame rate calculator measures.
    [AvaloniaFact]
    public void The_status_bar_shows_the_frame_rate_outside_public_builds()
    {
        var calculator = Fake<Pelberia.Editor.ViewModel.Interfaces.IFrameRateCalculator>(out _, (m, args) =>
        {
            if (m.Name != "Subscribe") return null!;
            ((IObserver<Pelberia.Editor.ViewModel.Model.FrameRate>)args[0]).OnNext(new(30));
            return System.Reactive.Disposables.Disposable.Empty;
        });
        var development = Fake<IAppConfigurationService>(out _, (m, _) => m.Name == "get_IsPublic" ? false : null!);
        using var editor = new SignedInEditor(container => container.RegisterSingleton(() => new Pelberia.Editor.ViewModel.Tools.FrameRateViewModel(calculator, development)));

        var rate = RunUntil(() => editor.Text("30 FPS"));
        Assert.True(rate?.IsEffectivelyVisible);
        Assert.Empty(editor.Errors);
    }

    // The text announcement (in its dates) shows as a notification bubble over the main window, and its Dismiss
    // takes it away and records it as shown.
    [AvaloniaFact]
    public void An_announcement_shows_as_a_notification_bubble_until_dismissed()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Text("Practice reel"));
        var options = DependencyResolver.Get<IUserConfigurationService>();
        new Pelberia.Editor.ViewModel.Services.AnnouncementService(options, DependencyResolver.Get<IEventManager>())
            .TryShowAnnouncements(true, "Basketball", Pelberia.Editor.Model.Enums.SubscriptionLevel.Editor, new DateTime(2024, 12, 1));

        var bubble = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Editor.View.Views.Dialogs.Info.InfoBubble>().FirstOrDefault(b => b.DataContext is Pelberia.Editor.ViewModel.Tools.NotificationViewModel));
        var notification = Assert.IsType<Pelberia.Editor.ViewModel.Tools.NotificationViewModel>(bubble!.DataContext);
        Assert.StartsWith("Watch video and create edits on the go", notification.Message);
        Assert.True(bubble.IsEffectivelyVisible);
        notification.DismissCommand.Execute(null);
        Assert.NotNull(RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Editor.View.Views.Dialogs.Info.InfoBubble>().Any(b => b.DataContext is Pelberia.Editor.ViewModel.Tools.NotificationViewModel) ? null : editor.Window));
        Assert.Contains("Basketball_Promo_2024-11", options.Options.Current.ViewOptions.ShownAnnouncementIds!);
        Assert.Empty(editor.Errors);
    }

    // Help > Info Buttons: Restore All shows the tip bubbles (the Custom Edits folders'), and Hide All hides them with the info buttons.
    [AvaloniaFact]
    public void Help_info_buttons_restore_all_shows_the_tip_bubbles_and_hide_all_hides_them()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        RunUntil(() => editor.Text("Practice reel"));
        var items = editor.Window.GetVisualDescendants().OfType<MenuItem>().Single(m => (string?)m.Header == "Help").Items.OfType<MenuItem>()
            .Single(m => (string?)m.Header == "Info Buttons").Items.OfType<MenuItem>().ToArray();
        Assert.NotNull(RunUntil(() => items[1].Command!.CanExecute(null) ? items[1] : null));
        items[1].Command!.Execute(null);
        var folders = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Editor.View.Controls.InfoBubbleContainer>().FirstOrDefault(c =>
            c.InfoBubbleKind == Pelberia.Editor.Model.Configuration.InfoBubbleKind.EditsFoldersExpander && c.GetLogicalChildren().OfType<Avalonia.Controls.Primitives.Popup>().Any(p => p.IsOpen)))!;

        Assert.True(items[0].Command!.CanExecute(null));
        items[0].Command!.Execute(null);
        Assert.Empty(folders.GetLogicalChildren().OfType<Avalonia.Controls.Primitives.Popup>());
        Assert.True(items[1].Command!.CanExecute(null));
        Assert.Empty(editor.Errors);
    }

    // Help > About opens the about dialog over the main window (once the hotkeys notice is closed), and Close closes it.
    [AvaloniaFact]
    public void Help_about_opens_the_about_dialog_and_closes_it()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        RunUntil(() => editor.Text("Practice reel"));

        editor.Window.GetVisualDescendants().OfType<MenuItem>().Single(m => (string?)m.Header == "Help").Items.OfType<MenuItem>()
            .Single(m => m.Header is string header && header.StartsWith("About ")).Command!.Execute(null);

        var about = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<AboutDialogViewModel>().FirstOrDefault())!;
        Assert.StartsWith("About ", about.Title);
        about.GoBack();
        Assert.Empty(editor.Dialogs.GetAllDialogs().OfType<AboutDialogViewModel>());
        Assert.Empty(editor.Errors);
    }

    // View > Messages opens the messages pane; what is typed in its message box for a thread and sent goes to
    // the server's chat messages and becomes the thread's last message.
    [AvaloniaFact]
    public void A_message_sent_from_the_messages_pane_is_stored_on_the_server()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Text("Practice reel"));
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;

        editor.MenuItem("View", "Messages").Command!.Execute(null);
        var messages = RunUntil(() => viewModel.TopRightPanelGroup.SelectedPanel as Pelberia.Editor.ViewModel.Panels.Messaging.MessagesPaneViewModel)!;
        // The thread's composer (the list shows a thread once its clip is in the local store).
        var service = DependencyResolver.Get<Pelberia.Editor.ViewModel.Services.Messaging.IMessagingService>();
        var thread = RunUntil(() => service.Threads.Items.FirstOrDefault())!;
        messages.MessageEditor.Key = thread.Key;
        messages.MessageEditor.CurrentMessage = "Watch the weak side";
        messages.MessageEditor.SendMessageCommand.Execute().Subscribe();

        Assert.NotNull(RunUntil(() => service.Threads.Lookup(thread.Key).Value.LastMessage?.DisplayTextWithInitials == "Watch the weak side" ? thread : null));
        Assert.Equal(string.Empty, messages.MessageEditor.CurrentMessage);
        var calls = editor.Server.Calls;
        var sent = RunUntil(() => Locked(calls).Select(c => c.Args.OfType<IEnumerable<global::LanvaLix.Editor.ChatMessage>>().SelectMany(m => m)
            .Concat(c.Args.OfType<global::LanvaLix.Editor.ChatMessage>()).FirstOrDefault(m => m.Text == "Watch the weak side")).FirstOrDefault(m => m != null));
        Assert.Equal("edit1", sent?.EditId);
        static (string Method, object[] Args)[] Locked(List<(string, object[])> calls) { lock (calls) return calls.ToArray(); }
        Assert.Empty(editor.Errors);
    }

    // Log Out closes every pane; the next sign-in makes the left column's panes again, and the
    // custom edits' folder pane lists the user's folders under Desktop.
    [AvaloniaFact]
    public void Signing_in_again_after_log_out_brings_back_the_left_column_and_its_folders()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Text("Practice reel"));
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        var first = viewModel.CustomEditsPanel;

        editor.MenuItem("File", "Log Out").Command!.Execute(null);
        var login = RunUntil(() => viewModel.TopLeftBottomPanelGroup.IsEmpty ? editor.Dialogs.GetAllDialogs().OfType<IdentityServerLoginDialogViewModel>().FirstOrDefault() : null);
        login!.OnBrowserNavigated(new Uri(login.RedirectUri + "?code=signed-in"));

        Assert.NotNull(RunUntil(() => viewModel.CustomEditsPanel != first ? editor.Text("Practice reel") : null));
        Assert.All(new[] { "Timelines", "Video Assets", "Tagging Templates", "Custom Edits" }, tab => Assert.NotNull(editor.Text(tab)));
        var folders = editor.Window.GetVisualDescendants().OfType<Pelberia.Editor.View.Panels.FoldersPanel>()
            .Select(f => f.DataContext).OfType<Pelberia.Editor.ViewModel.Panels.Folders.EditsFoldersViewModel>().First();
        Assert.Equal("Scouting", RunUntil(() => folders.RootFolders.FirstOrDefault()?.Folders.FirstOrDefault())?.Name);
        // The folder tree's context menu holds the panel's folder items.
        var tree = editor.Window.GetVisualDescendants().OfType<TreeView>().First(t => t.DataContext == folders);
        tree.ContextMenu!.Open(tree);
        Assert.Contains(RunUntil(() => tree.ContextMenu.ItemsSource?.Cast<object>().ToList()) ?? [],
            item => item is ContextMenuItemViewModel { Text: "New Folder" } || (item as MenuItem)?.Header as string == "New Folder");
        tree.ContextMenu.Close();
        Assert.Empty(editor.Errors);
    }

    // A change of sport resets the app: every pane closes and the left column's panes are made
    // again with the sport's edits.
    [AvaloniaFact]
    public void A_change_of_sport_makes_the_left_column_again_with_the_edits()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Text("Practice reel"));
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        var first = viewModel.CustomEditsPanel;

        DependencyResolver.Get<IEventManager>().Raise<Pelberia.Editor.Model.Events.ApplicationResetEvent>();

        Assert.NotNull(RunUntil(() => viewModel.CustomEditsPanel != first && !viewModel.TopLeftBottomPanelGroup.Panels.Contains(first) ? editor.Text("Practice reel") : null));
        Assert.Equal(4, viewModel.TopLeftBottomPanelGroup.Panels.Count);
        Assert.Empty(editor.Errors);
    }

    [AvaloniaFact]
    public void The_tagging_templates_tab_lists_the_teams_templates_once_signed_in()
    {
        using var editor = new SignedInEditor();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;

        viewModel.TopLeftBottomPanelGroup.SelectedPanel = viewModel.TaggingTemplatesPanel;

        Assert.NotNull(RunUntil(() => editor.Text("Half court offense")));
        Assert.False(viewModel.TaggingTemplatesPanel.IsLoading);

        // A double click on the template opens it in a tagging pane beside the player.
        viewModel.TaggingTemplatesPanel.SelectedTemplateTableRow = RunUntil(() => viewModel.TaggingTemplatesPanel.ItemsProxy.FirstOrDefault());
        viewModel.TaggingTemplatesPanel.OpenSelectedTemplateInEditor.Execute(null);
        var pane = RunUntil(() => viewModel.TopRightPanelGroup.SelectedPanel as Pelberia.Editor.ViewModel.ViewModel.Panels.Content.TaggingTemplateViewModel);
        Assert.Equal(("template1", "Half court offense"), (pane?.TemplateId, pane?.Name));
        Assert.Empty(editor.Errors);
        // The canvas saves its panel options 2 s after it opens: disposed before the test's stores go.
        pane!.TaggingCanvas.Dispose();
    }

    [AvaloniaFact]
    public void New_tagging_template_opens_a_tagging_pane_beside_the_player()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Text("Practice reel"));
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;

        var item = editor.MenuItem("File", "New").Items.OfType<MenuItem>().Single(m => (string?)m.Header == Pelberia.Editor.ViewModel.Resources.Strings.TaggingTemplateMenu);
        item.Command!.Execute(item.CommandParameter);

        var pane = RunUntil(() => viewModel.TopRightPanelGroup.SelectedPanel as Pelberia.Editor.ViewModel.ViewModel.Panels.Content.TaggingTemplateViewModel);
        Assert.Equal("New Template", pane?.Name);
        Assert.Empty(editor.Errors);
        // The canvas saves its panel options 2 s after it opens: disposed before the test's stores go.
        pane!.TaggingCanvas.Dispose();
    }

    // The sign-in dialog's web view goes to the identity server's page and is sent back with the
    // code; the program's own sign-in takes the user's tokens, and the main window shows the edits.
    [AvaloniaFact]
    public void Signing_in_through_the_identity_servers_page_shows_the_users_edits()
    {
        using var identity = new LocalIdentityServer();
        using var editor = new SignedInEditor(identity: identity);

        Assert.NotNull(RunUntil(() => editor.Text("Practice reel")));
        Assert.Contains("/authorize", identity.Paths);
        Assert.Contains("/token", identity.Paths);
        Assert.Empty(editor.Errors);
    }

    // An access token about to expire is renewed with the stored refresh token (the identity
    // server's refresh grant) before the next data call.
    [AvaloniaFact]
    public async Task An_access_token_about_to_expire_is_renewed_with_the_refresh_token()
    {
        using var identity = new LocalIdentityServer();
        using var editor = new SignedInEditor(identity: identity);
        RunUntil(() => editor.Text("Practice reel"));
        var tokens = (LoginTokenSet)DependencyResolver.Get<IUserContext>().Current.Tokens;
        tokens.AccessTokenExpiresAt = DateTimeOffset.UtcNow.AddSeconds(10);

        Assert.True(await DependencyResolver.Get<Pelberia.Editor.Services.Interfaces.IAccessTokenRefresher>().RefreshAsync(CancellationToken.None));

        Assert.Contains("grant_type=refresh_token", identity.LastGrant);
        Assert.True(DependencyResolver.Get<IUserContext>().Current.Tokens.AccessTokenExpiresAt > DateTimeOffset.UtcNow.AddMinutes(30));
        Assert.Empty(editor.Errors);
    }

    // The renewal signs the user in again, whose profile then loads the session over the data client: those calls
    // pass the refresher at once (they waited for the renewal they belong to until their time-out, then left the user
    // without a profile), while the renewal runs.
    [AvaloniaFact]
    public async Task The_renewals_own_data_calls_do_not_wait_for_the_renewal()
    {
        using var identity = new LocalIdentityServer();
        using var editor = new SignedInEditor(identity: identity);
        RunUntil(() => editor.Text("Practice reel"));
        ((LoginTokenSet)DependencyResolver.Get<IUserContext>().Current.Tokens).AccessTokenExpiresAt = DateTimeOffset.UtcNow.AddSeconds(10);
        var refresher = DependencyResolver.Get<Pelberia.Editor.Services.Interfaces.IAccessTokenRefresher>();
        var passed = new List<bool>();
        ExecutionContext? started = null;
        var context = DependencyResolver.Get<Pelberia.Editor.Services.Security.IUserContextManager>();
        context.Changed += () =>
        {
            started ??= ExecutionContext.Capture();
            passed.Add(refresher.RefreshAsync(CancellationToken.None).Wait(TimeSpan.FromSeconds(2)));
        };

        Assert.True(await refresher.RefreshAsync(CancellationToken.None));

        Assert.NotEmpty(passed);
        Assert.All(passed, Assert.True);
        // Work the renewal started that outlives it renews again as any other call once the renewal has ended.
        var renewals = passed.Count;
        ((LoginTokenSet)DependencyResolver.Get<IUserContext>().Current.Tokens).AccessTokenExpiresAt = DateTimeOffset.UtcNow.AddSeconds(10);
        Task<bool>? later = null;
        ExecutionContext.Run(started!, _ => later = refresher.RefreshAsync(CancellationToken.None), null);
        Assert.True(await later!);
        Assert.True(passed.Count > renewals);
    }

    /// <summary>
    /// The program started as its Main starts it (but the updater), with doubles of the identity
    /// server and the web client only, and the user signed in through the sign-in dialog (or, given
    /// an identity server, through the program's own sign-in against it).
    /// </summary>
    internal sealed class SignedInEditor : IDisposable
    {
        private readonly IDependencyInjectionContainer _previous = DependencyResolver.Container;
        private readonly Application _headlessApp = Application.Current!;
        private readonly System.Reactive.Concurrency.IScheduler _mainThread = ReactiveUI.RxApp.MainThreadScheduler;
        private readonly string _userName = $"coach-{Guid.NewGuid():N}@example.com";
        private readonly string _environment = $"test-{Guid.NewGuid():N}";
        private readonly ClassicDesktopStyleApplicationLifetime _desktop = new() { ShutdownMode = ShutdownMode.OnExplicitShutdown };

        public SignedInEditor(Action<IDependencyInjectionContainer>? beforeStart = null, bool signIn = true, LocalIdentityServer? identity = null)
        {
            // As the program's start (UseReactiveUI) sets it, for every thread: under a test runner ReactiveUI would keep it
            // for this thread alone, and work that other threads hand to the main thread would run on them.
            Splat.ModeDetector.OverrideModeDetector(Splat.ModeDetection.Mode.Run);
            // The main window opens on the default layout, as at a first start: the stored layout is shared by the
            // process and the user's folder, and an earlier test's window may have saved its widened panes after its end.
            Pelberia.Editor.Infrastructure.Utilities.StorageSettings.Instance.Remove(Pelberia.Editor.Model.Constants.Storage.ConfigurationLayout);
            ReactiveUI.RxApp.MainThreadScheduler = Avalonia.ReactiveUI.AvaloniaScheduler.Instance;
            // The main window is the program's App's: its styles, resources and window.
            var app = new Pelberia.Editor.Avalonia.App();
            MakeCurrent(app);
            app.Initialize();
            app.ApplicationLifetime = _desktop;
            var storage = new LocalAppDataStorageManager("PelberiaEditorTests", _environment);
            var application = Fake<IApplication>(out _, (m, _) => m.Name switch
            {
                nameof(IApplication.GetExceptionHandler) => Observer.Create<Exception>(Errors.Add),
                "get_Storage" => storage,
                _ => null
            });
            AppBootstrapper.Initialize(application, new DiskStorageLocator(new Uri(Assembly.GetExecutingAssembly().Location), storage));
            var container = DependencyResolver.Container;
            // The themes file the program ships beside it.
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir!.FullName, "apps", "Editor", "Themes.json")))
            {
                dir = dir.Parent;
            }
            container.RegisterSingleton<Pelberia.Themes.IThemeProvider>(() => new Pelberia.Themes.LocalFileProvider(Path.Combine(dir.FullName, "apps", "Editor", "Themes.json")));
            // The identity server's double: it opens its page in the dialog's browser and signs the
            // user in once the browser comes back to the redirect address.
            async Task<IAuthenticationResult> SignIn(IBrowser browser, IIdentityServerConfiguration configuration)
            {
                var back = await browser.InvokeAsync(new BrowserOptions("https://localhost/identity/connect/authorize", configuration.RedirectUri));
                return new AuthenticationResult(back.ResultType == BrowserResultType.Success) { Email = _userName, Tokens = new LoginTokenSet { AccessToken = "token" } };
            }
            if (identity == null)
            {
                var authentication = Fake<IAuthentication>(out _, (m, args) => m.Name == nameof(IAuthentication.Login) && args[0] is IBrowser browser
                    ? SignIn(browser, (IIdentityServerConfiguration)args[1])
                    : m.Name == nameof(IAuthentication.Logout) ? Task.CompletedTask : null);
                container.RegisterSingleton(() => authentication);
            }
            else
            {
                // The program's settings, with the identity server's address.
                identity.Email = _userName;
                var settings = new AppConfigurationService();
                container.RegisterSingleton(() => Fake<IAppConfigurationService>(out _, (m, args) => m.Name == "get_AuthorityUrl" ? identity.Authority : m.Invoke(settings, args)));
            }
            var server = Server = new Server(_userName);
            container.RegisterSingleton(() => Fake<IClientFactory>(out _, (m, _) => m.ReturnType == typeof(ISynergyClient) ? server.Client : null));
            container.RegisterSingleton(() => Fake<IEditorExternalAssetClientFactory>(out _, (_, _) => server.ExternalAssets));

            // The root services but the updater (Velopack's, which the program's Main starts).
            container.StartCrossPlatformServices();
            Dialogs = container.GetService<IDialogService>();
            beforeStart?.Invoke(container);
            // The panes' tip bubbles hidden, as Help > Info Buttons > Hide All hides them.
            container.GetService<IInfoBubbleProvider>().HideAll();

            // The App opens the main window and the sign-in dialog over it.
            app.OnFrameworkInitializationCompleted();
            Window = Assert.IsType<MainWindow>(_desktop.MainWindow);
            var login = Assert.IsType<IdentityServerLoginDialogViewModel>(Dialogs.GetAllDialogs().Last());
            if (signIn && identity == null)
            {
                login.OnBrowserNavigated(new Uri(login.RedirectUri + "?code=signed-in"));
            }
        }

        public List<Exception> Errors { get; } = new();

        public IDialogService Dialogs { get; }

        public MainWindow Window { get; }

        public Server Server { get; }

        public TextBlock? Text(string text) => Window.GetVisualDescendants().OfType<TextBlock>().FirstOrDefault(t => t.Text == text);

        public MenuItem MenuItem(string menu, string item) => Window.GetVisualDescendants().OfType<MenuItem>()
            .Single(m => (string?)m.Header == menu).Items.OfType<MenuItem>().Single(m => (string?)m.Header == item);

        public void Dispose()
        {
            Window.Close();
            // The panes' loads, sampled timers and canvas redraws reach the UI dispatcher from other
            // threads: the panes and the window's content go with the test, and what they queued
            // runs here, while this test's dispatcher is the UI one (after the test such a thread
            // would make a UI dispatcher of its own, which cannot run the next test).
            if (Window.DataContext is MainWindowViewModel viewModel)
            {
                foreach (var group in new[] { viewModel.TopLeftBottomPanelGroup, viewModel.TopRightPanelGroup, viewModel.BottomLeftPanelGroup, viewModel.BottomRightPanelGroup })
                {
                    foreach (var panel in group.Panels.ToList()) panel.Dispose();
                    group.Dispose();
                }
                viewModel.Dispose();
            }
            Window.Content = null;
            // The status bar's disk usage measures the storage on a timer until it is disposed.
            DependencyResolver.Get<Pelberia.Editor.ViewModel.Tools.DiskUsageStatsViewModel>().Dispose();
            for (var i = 0; i < 5; i++)
            {
                Dispatcher.UIThread.RunJobs();
                Thread.Sleep(20);
            }
            Dispatcher.UIThread.RunJobs();
            _desktop.Dispose();
            EventManagerExtensions.AppInitialized = false;
            var data = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            foreach (var folder in new[] { Path.Combine(data, "PelberiaEditorTests", _environment), Path.Combine(data, "PelberiaEditor", _userName) })
            {
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
            DependencyResolver.Container = _previous;
            MakeCurrent(_headlessApp);
            Splat.ModeDetector.OverrideModeDetector(Splat.ModeDetection.Mode.Test);
            ReactiveUI.RxApp.MainThreadScheduler = _mainThread;
        }
    }

    /// <summary>Runs the UI thread's work until the value shows (or 20 seconds pass).</summary>
    internal static T? RunUntil<T>(Func<T?> value) where T : class
    {
        var until = DateTime.UtcNow.AddSeconds(20);
        T? found;
        while ((found = value()) is null && DateTime.UtcNow < until)
        {
            Dispatcher.UIThread.RunJobs();
            Thread.Sleep(10);
        }
        return found;
    }

    /// <summary>Makes the application the current one, with its styles, templates and resources (the test host's locator holds it).</summary>
    private static void MakeCurrent(Application application)
    {
        const BindingFlags any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        var locator = typeof(AvaloniaLocator).GetProperty("CurrentMutable", any)!.GetValue(null)!;
        foreach (var service in typeof(AvaloniaObject).Assembly.GetTypes().Where(t => t.Name is "IGlobalDataTemplates" or "IGlobalStyles").Prepend(typeof(Application)))
        {
            var binding = locator.GetType().GetMethod("Bind", any)!.MakeGenericMethod(service).Invoke(locator, null)!;
            binding.GetType().GetMethod("ToConstant", any)!.MakeGenericMethod(service).Invoke(binding, [application]);
        }
    }

    /// <summary>The web client's double: every command group answers with an empty success, but for the user's own records (and a new id for a created one).</summary>
    internal sealed class Server
    {
        // The calls of the web client's command groups, in order.
        public List<(string Method, object[] Args)> Calls { get; } = new();

        private readonly Dictionary<Type, object> _records = new();
        private readonly Dictionary<string, object> _byCommand = new();

        public Server(string userName)
        {
            var sport = new Sport { Id = "basketball", Name = "Basketball" };
            var league = new League { Id = "league", Iid = 12, Name = "League", Sport = new DocumentRef { Id = sport.Id } };
            _records[typeof(User)] = new User
            {
                Id = "user", Iid = 7, Username = userName, First = "Pat", Last = "Coach",
                Scope = ["coaches_station", "allow_league_12", "tagging", "ability_to_share_edits", "send_to_local_machine", "title_slides", "import_video", "local_capture"], Created = DateTime.UtcNow
            };
            _records[typeof(Sport)] = sport;
            _records[typeof(global::LanvaLix.Editor.CustomerEdit)] = new global::LanvaLix.Editor.CustomerEdit
            {
                Id = "edit1", Title = "Practice reel", EditType = global::LanvaLix.Editor.EditType.Custom, Created = DateTime.UtcNow, Updated = DateTime.UtcNow,
                Sport = new DocumentRef { Id = sport.Id }, User = new global::LanvaLix.Security.UserRef { Id = "user" }, Segments = [], Bookmarks = []
            };
            _records[typeof(League)] = league;
            _records[typeof(global::LanvaLix.Editor.Playlist)] = new global::LanvaLix.Editor.BasketballPlaylist { Id = "playlist1", Clips = [] };
            _records[typeof(global::LanvaLix.Editor.EditorFolder)] = new global::LanvaLix.Editor.EditorFolder
            {
                Id = "folder1", Title = "Scouting", ContentType = global::LanvaLix.Editor.EditorFolderContentType.CustomEdit, Created = DateTime.UtcNow
            };
            _records[typeof(global::LanvaLix.Editor.ChatMessage)] = new global::LanvaLix.Editor.ChatMessage
            {
                // Its owner, as the servers give every message (a message's view names its sender by it).
                Id = "message1", Text = "Nice cut", EditId = "edit1", ClipId = "clip1", Created = DateTime.UtcNow, IsReadByCurrentUser = true,
                Owner = new global::LanvaLix.OwnerRef { Id = "user" }
            };
            _records[typeof(global::LanvaLix.Editor.PracticeSession)] = new global::LanvaLix.Editor.PracticeSession
            {
                Id = "session1", Title = "Practice reel", EditId = "edit1", Date = DateTime.UtcNow, Updated = DateTime.UtcNow
            };
            _byCommand["GetByUserTeam"] = new global::LanvaLix.Config.TaggingTemplateRef
            {
                Id = "template1", Title = "Half court offense", Created = DateTime.UtcNow, Updated = DateTime.UtcNow
            };
            _byCommand["GetDeletedEdits"] = new global::LanvaLix.Editor.CustomerEdit
            {
                Id = "edit0", Title = "Old drill", EditType = global::LanvaLix.Editor.EditType.Custom, Created = DateTime.UtcNow, Updated = DateTime.UtcNow,
                IsDeleted = true, Deleted = DateTime.UtcNow, Sport = new DocumentRef { Id = sport.Id }
            };
            Client = (ISynergyClient)Group(typeof(ISynergyClient));
        }

        public ISynergyClient Client { get; }

        // Runs at each call of a command group, with its name, before the answer.
        public Action<string>? Answering { get; set; }

        // The external asset service (the SACS games and arenas): a list of the record kept for its type.
        public Pelberia.Asset.ExternalAssetService.Client.IExternalAssetApi ExternalAssets => Fake<Pelberia.Asset.ExternalAssetService.Client.IExternalAssetApi>(out _, (m, _) =>
        {
            if (m.ReturnType.GenericTypeArguments.FirstOrDefault() is not { IsGenericType: true } list || list.GetGenericTypeDefinition() != typeof(List<>)) return null;
            var items = (System.Collections.IList)Activator.CreateInstance(list)!;
            if (_records.TryGetValue(list.GenericTypeArguments[0], out var one)) items.Add(one);
            return typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(list).Invoke(null, [items]);
        });

        // A scope the server's user has from the sign-in on (given before the user signs in).
        public void Grant(string scope) => ((User)_records[typeof(User)]).Scope.Add(scope);

        // A record the server gives from now on for its type (e.g. an edit's playlist of clips).
        public void Keep(object record) => _records[record.GetType()] = record;

        // A list the server has nothing in.
        private static object? Empty(Type type) =>
            type.IsArray ? Array.CreateInstance(type.GetElementType()!, 0)
            : type.IsGenericType && type.IsAssignableFrom(typeof(List<>).MakeGenericType(type.GenericTypeArguments[0])) ? Activator.CreateInstance(typeof(List<>).MakeGenericType(type.GenericTypeArguments[0]))
            : null;

        private object Group(Type type)
        {
            var proxy = DispatchProxy.Create(type, typeof(Recorder));
            ((Recorder)proxy).Answer = (m, args) =>
            {
                lock (Calls) Calls.Add((m.Name, args));
                Answering?.Invoke(m.Name);
                var result = m.ReturnType;
                if (result.IsInterface && !result.IsGenericType) return Group(result);
                if (!result.IsGenericType || result.GetGenericTypeDefinition() != typeof(Task<>)) return null;
                var response = result.GenericTypeArguments[0];
                // A plain Response: the command succeeded (e.g. the user's external refresh token exists).
                if (response == typeof(Response)) return Task.FromResult(new Response());
                if (!response.IsGenericType) return null;
                var item = response.GenericTypeArguments[0];
                object value;
                if (response.GetGenericTypeDefinition() == typeof(PagedResponse<>))
                {
                    var list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item))!;
                    if ((_byCommand.TryGetValue(m.Name, out var one) || _records.TryGetValue(item, out one)) && item.IsInstanceOfType(one)) list.Add(one);
                    value = Activator.CreateInstance(response, list, list.Count)!;
                }
                else if (response.GetGenericTypeDefinition() == typeof(Response<>))
                {
                    value = Activator.CreateInstance(response)!;
                    // A created record gets a new id from the server (generic items created together, one each).
                    response.GetProperty("Result")!.SetValue(value, args.FirstOrDefault() is IEnumerable<global::LanvaLix.Editor.GenericItem> created ? created.Select(_ => Guid.NewGuid().ToString("N")).ToList()
                        : _records.GetValueOrDefault(item) ?? Empty(item) ?? (item == typeof(string) ? Guid.NewGuid().ToString("N") : null));
                }
                else return null;
                return typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(response).Invoke(null, [value]);
            };
            return proxy;
        }
    }
}
