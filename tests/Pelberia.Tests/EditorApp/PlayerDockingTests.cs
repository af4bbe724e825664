using System.Reactive;
using System.Reactive.Concurrency;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.ReactiveUI;
using Avalonia.Themes.Fluent;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Pelberia.Editor;
using Pelberia.Editor.App.AppCode;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.View.Dialogs;
using Pelberia.Editor.View.Media;
using Pelberia.Editor.View.Views.Dialogs;
using Pelberia.Editor.View.Views.Panels;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Dialogs.TextOverlays;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.ViewModel.Panels;
using Pelberia.Themes;
using ReactiveUI;

using Pelberia.Tests.Editor;

using static Pelberia.Tests.EditorApp.SignInAtStartTests;
using static Pelberia.Tests.VideoExpress.LoginViewModelTests;

namespace Pelberia.Tests.EditorApp;

// The main window's docked player, as the bootstrapped program makes it.
public class PlayerDockingTests : IDisposable
{
    private readonly FluentTheme _theme = new();
    private readonly ResourceInclude _resources = new(new Uri("avares://Pelberia"))
    {
        Source = new Uri("avares://Pelberia/034_PelberiaThemesAvalonia/src/Themes/EditorPanelResources.axaml")
    };
    private readonly IDependencyInjectionContainer _previous = DependencyResolver.Container;
    private readonly IScheduler _mainThread = RxApp.MainThreadScheduler;
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
    private readonly IDialogService _dialogs;
    private readonly PlayerDockPane _dock;
    private readonly Window _mainWindow;

    public PlayerDockingTests()
    {
        // The program's main thread scheduler (a test run otherwise gets the current thread's).
        RxApp.MainThreadScheduler = AvaloniaScheduler.Instance;
        // A machine with no screens attached, so a saved window position is not restored.
        var application = Fake<IApplication>(out _, (m, a) => m.Name == nameof(IApplication.GetExceptionHandler) ? Observer.Create<Exception>(_ => { })
            : m.Name == "get_SystemInfo" ? Fake<ISystemInfo>(out _, (n, _) => n.ReturnType == typeof(SkiaSharp.SKRectI[]) ? Array.Empty<SkiaSharp.SKRectI>() : null) : null);
        AppBootstrapper.Initialize(application, Fake<IStorageLocator>(out _, (m, _) => m.ReturnType == typeof(string) ? _folder : null));
        var container = DependencyResolver.Container;
        // The app's theme, resources and logos (which the program's App holds).
        Application.Current!.Styles.Add(_theme);
        Application.Current.Resources.MergedDictionaries.Add(_resources);
        container.RegisterSingleton(MediaPlayerHostTests.Null<ILogoProvider>);
        container.RegisterSingleton(() => Fake<IAppConfigurationService>(out _, (m, _) => m.ReturnType == typeof(string) ? "https://localhost/" : null));
        _dialogs = container.GetService<IDialogService>();
        container.GetService<IDialogLocator>().Register<MainWindowStandInViewModel, MainWindowStandIn>();
        _dialogs.NavigateTo(new MainWindowStandInViewModel(new InfrastructureBroker(container), new AppBroker(container)));
        _dock = new PlayerDockPane { DataContext = container.CreateInstance<PlayerDockPaneViewModel>() };
        _mainWindow = new Window { Content = _dock };
        _mainWindow.Show();
        Dispatcher.UIThread.RunJobs();
    }

    public void Dispose()
    {
        _mainWindow.Close();
        DependencyResolver.Container = _previous;
        RxApp.MainThreadScheduler = _mainThread;
        Application.Current!.Resources.MergedDictionaries.Remove(_resources);
        Application.Current.Styles.Remove(_theme);
        Directory.Delete(_folder, true);
    }

    private MediaPlayerHost Player => _dock.FindControl<Grid>("PlayerHost")!.Children.OfType<MediaPlayerHost>().Single();

    // "Undock player" moves the player into the Media Player window; closing that window docks it again.
    [AvaloniaFact]
    public void Closing_the_undocked_players_window_docks_the_player_again()
    {
        var player = Player;
        ((PlayerDockPaneViewModel)_dock.DataContext!).DetachPlayerCommand.Execute(null);
        Dispatcher.UIThread.RunJobs();
        var playerWindow = Assert.IsType<PlayerDialog>(TopLevel.GetTopLevel(player));
        Assert.False(_dock.IsVisible);

        playerWindow.Close();
        Dispatcher.UIThread.RunJobs();

        Assert.True(DependencyResolver.Get<IMediaPlayerPlacementService>().Position.IsDocked);
        Assert.True(_dock.IsVisible);
        Assert.Same(player, Player);
        Assert.DoesNotContain(_dialogs.GetAllDialogs(), d => d is PlayerDialogViewModel);
    }

    // The player host menu's snapshot items go to the snapshot service, which takes its image from the player made last,
    // the docked one (the stand-in engine's player holds no frame, so the service saves nothing).
    [AvaloniaFact]
    public async Task The_snapshot_service_takes_its_image_from_the_docked_player()
    {
        Assert.NotNull(Player);
        var snapshot = (Func<Task<byte[]>>?)typeof(Pelberia.Editor.ViewModel.Services.PlayerSnapshotService)
            .GetField("_snapshotFunc", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!
            .GetValue(DependencyResolver.Get<Pelberia.Editor.ViewModel.Services.PlayerSnapshotService>());
        Assert.NotNull(snapshot);
        Assert.Null(await snapshot!());
    }

    // The drawing canvas's menu shows the canvas's own keys for its edit commands.
    [AvaloniaFact]
    public void The_canvas_menu_shows_the_canvas_keys_of_its_commands()
    {
        var canvas = Player.FindControl<Control>("CanvasView")!;
        ((TextOverlayCanvasViewModelEx)canvas.DataContext!).IsVisible = true;
        Dispatcher.UIThread.RunJobs();
        canvas.ContextMenu!.Open(canvas);
        Dispatcher.UIThread.RunJobs();

        var gestures = canvas.ContextMenu.Items.OfType<MenuItem>().ToDictionary(i => (string)i.Header!, i => i.InputGesture);
        Assert.Equal(new KeyGesture(Key.Z, KeyModifiers.Control), gestures["Undo"]);
        Assert.Equal(new KeyGesture(Key.V, KeyModifiers.Control | KeyModifiers.Alt), gestures["Paste Style"]);
        Assert.Equal(new KeyGesture(Key.D, KeyModifiers.Control), gestures["Duplicate"]);
        canvas.ContextMenu.Close();
    }

    // The canvas menu's Delete, clipboard image and slide items bind the canvas's own members; the
    // slide items stand hidden while no slide is on the canvas.
    [AvaloniaFact]
    public void The_canvas_menu_binds_the_delete_key_the_clipboard_image_and_the_slide_commands()
    {
        var canvas = Player.FindControl<Control>("CanvasView")!;
        var viewModel = (TextOverlayCanvasViewModelEx)canvas.DataContext!;
        viewModel.IsVisible = true;
        Dispatcher.UIThread.RunJobs();
        canvas.ContextMenu!.Open(canvas);
        Dispatcher.UIThread.RunJobs();

        var items = canvas.ContextMenu.Items.OfType<MenuItem>().ToDictionary(i => (string)i.Header!);
        Assert.Equal(new KeyGesture(Key.Delete), items["Delete"].InputGesture);
        Assert.Same(viewModel.ChangeImageFromClipboardCommand, items["Change Image"].Items.OfType<MenuItem>().Single(i => (string?)i.Header == "From clipboard...").Command);
        Assert.Same(viewModel.SaveSlideAsTemplateCommand, items["Save slide as template..."].Command);
        Assert.Same(viewModel.ChangeSlideTemplateCommand, items["Change slide template..."].Command);
        Assert.False(viewModel.IsSlideMode);
        Assert.False(items["Save slide as template..."].IsVisible);
        canvas.ContextMenu.Close();
    }

    // A speed chosen in the speed button's flyout moves the flyout slider's thumb to that speed.
    [AvaloniaFact]
    public void The_speed_flyouts_slider_thumb_stands_at_the_chosen_speed()
    {
        var speed = Player.GetVisualDescendants().OfType<PlaybackSpeedFlyoutButton>().Single();
        var trigger = speed.FindControl<Button>("TriggerButton")!;
        trigger.Flyout!.ShowAt(trigger);
        Dispatcher.UIThread.RunJobs();
        var flyout = (Control)((Flyout)trigger.Flyout).Content!;
        var twice = flyout.GetVisualDescendants().OfType<Button>().Single(b => b.CommandParameter is 2.0);

        twice.Command!.Execute(twice.CommandParameter);
        Dispatcher.UIThread.RunJobs();

        var track = flyout.GetVisualDescendants().OfType<Avalonia.Controls.Primitives.Track>().Single();
        Assert.Equal("2x", trigger.Content);
        Assert.Equal(0.6, track.Value, 3);
        trigger.Flyout.Hide();
    }

    // The player's control panel hosts the text overlay bar over the canvas while the canvas's side
    // bar is expanded (as the control panel's open and close bar commands and the edit text overlay key set it).
    [AvaloniaFact]
    public void The_control_panel_shows_the_text_overlay_bar_while_the_canvas_side_bar_is_expanded()
    {
        var panel = Player.FindControl<ControlPanel>("PlayerControlPanel")!;
        var bar = panel.FindControl<Pelberia.Client.Controls.TextOverlay.Avalonia.Controls.TextOverlayBar>("TextOverlayBar")!;
        Assert.Same(panel.ViewModel.TextOverlayCanvas, bar.DataContext);
        // Its tool buttons take the dark variant of the theme, as the player's buttons do, so they show over the black player.
        Assert.Equal(global::Avalonia.Styling.ThemeVariant.Dark, bar.ActualThemeVariant);
        Assert.False(bar.IsVisible);

        panel.ViewModel.TextOverlayCanvas.RequestOpenEditTextOverlayFlyout();
        Dispatcher.UIThread.RunJobs();
        Assert.True(bar.IsVisible);

        panel.ViewModel.CloseTextOverlayBarCommand.Execute(null);
        Dispatcher.UIThread.RunJobs();
        Assert.False(bar.IsVisible);
    }
}
