/*
 * Builds a TextOverlayCanvasViewModelEx over fakes and a Splat container that is swapped in as
 * DependencyResolver's container. It also adds the Fluent theme and the editor panel resources to
 * the running headless application. Each test publishes MediaPlayerContentChangedEvent with a clip
 * whose sport comes from a faked sports content, then runs the UI dispatcher's queued jobs. Tests
 * then read the canvas's tool lists and shapes, or show a TextOverlayBar bound to the canvas and
 * drive it with pointer and key input. Dispose undoes the container swap and the theme and
 * resource additions in reverse order.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Themes.Fluent;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.TextOverlay.Avalonia.Controls;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Utilities;
using Pelberia.Data;
using Pelberia.Editor;
using AvaloniaKeyboardStateProvider = Pelberia.Client.Controls.Avalonia.AvaloniaKeyboardStateProvider;
using KeyboardWatcher = Pelberia.Client.Controls.Avalonia.KeyboardWatcher;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using LanvaLix.Editor;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Events.Reactive;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Sport;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs.TextOverlays;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.Services;

using static Pelberia.Tests.VideoExpress.LoginViewModelTests;
using Sport = LanvaLix.Sport.Sport;

namespace Pelberia.Tests.Editor;

// The Editor's text overlay bar over its canvas: a clip's sport fills the tool library and the bar,
// and a tool clicked in the bar is armed, the held modifier read from the keys the app saw go down.
public class TextOverlayBarTests : IDisposable
{
    /// <summary>
    /// Clip row whose ISportsContent fake answers the Sport getter with the given name and gives
    /// null for every other member. Its timings come from another fake, and cloning throws because
    /// no test clones.
    /// </summary>
    private sealed class Clip(string sport) : CustomerClipRowBaseViewModel(new CustomerClipState(new EditorClip { CustomerClip = new CustomerClip() }),
        Fake<ISportsContent>(out _, (m, _) => m.Name == "get_Sport" ? sport : null), null!, null!, null!)
    {
        public override MediaContentType ContentType => default;
        protected override IPlaybackTimings InitTimings(CustomerClipState model) => Fake<IPlaybackTimings>(out _);
        public override CustomerClipRowBaseViewModel Clone() => throw new NotSupportedException();
        public override CustomerClipRowBaseViewModel CloneForCustomEdit() => throw new NotSupportedException();
    }

    /// <summary>
    /// Kept as fields so Dispose removes the very instances the constructor added.
    /// </summary>
    private readonly FluentTheme _theme = new();
    /// <summary>
    /// Editor panel resources loaded from the Pelberia assembly's avares path and merged into the
    /// application in the constructor.
    /// </summary>
    private readonly ResourceInclude _resources = new(new Uri("avares://Pelberia"))
    {
        Source = new Uri("avares://Pelberia/034_PelberiaThemesAvalonia/src/Themes/EditorPanelResources.axaml")
    };
    /// <summary>
    /// Read when the fields are initialised, before the constructor replaces
    /// DependencyResolver.Container, so Dispose can put this one back.
    /// </summary>
    private readonly IDependencyInjectionContainer _previous = DependencyResolver.Container;
    private readonly SplatDependencyInjectionContainer _container = new();
    private readonly TextOverlayCanvasViewModelEx _canvas;
    /// <summary>
    /// Calls recorded by the media player fake, where the text box test looks for Pause.
    /// </summary>
    private readonly List<(string Method, object[] Args)> _playerCalls;

    public TextOverlayBarTests()
    {
        Application.Current!.Styles.Add(_theme);
        Application.Current.Resources.MergedDictionaries.Add(_resources);
        HotKey.Init(new AvaloniaHotKeyConfig());
        var basketball = new Sport { Id = "sp-b", Name = "Basketball" };
        // Profile whose Sports getter lists only Basketball. The user context fake registered
        // below hands this profile out as Current.
        var profile = Fake<IUserProfile>(out _, (m, _) => m.Name == "get_Sports" ? new[] { basketball } : null);
        _container.RegisterSingleton<IEventManager>(() => new ReactiveEventManager());
        _container.RegisterSingleton(() => Fake<IUserContext>(out _, (m, _) => m.Name == "get_Current" ? profile : null));
        // As the Editor's start registers them.
        var keys = new AvaloniaKeyboardStateProvider();
        // One provider instance serves both the IKeyboardStateProvider registration and the
        // KeyboardWatcher. A key the watcher processes therefore shows up in the modifiers the
        // provider reports.
        _container.RegisterSingleton<IKeyboardStateProvider>(() => keys);
        _container.RegisterSingleton(() => new KeyboardWatcher(keys));
        // Set after every registration and before the canvas is built, so anything the canvas
        // resolves through DependencyResolver finds this container.
        DependencyResolver.Container = _container;
        var options = Fake<IOptionsProvider>(out _, (m, _) => m.Name == "get_Current" ? new AppUserOptions() : null);
        // The canvas gets real click operations, clipboard, shape factory and immediate
        // schedulers. It gets fakes for dialogs, the player, the registry and bulk services, and a
        // configuration fake whose Options getter returns the options provider above.
        _canvas = new TextOverlayCanvasViewModelEx(Fake<IPlatformDialogService>(out _), Fake<ITextOverlayMediaPlayer>(out _playerCalls),
            new TextOverlayClickOperationsProvider(), new ImmediateSchedulers(), new ShapesClipboard(), new ShapeFactory(),
            Fake<ITextOverlayRegistryService>(out _), Fake<IBulkTextOverlayService>(out _),
            Fake<IUserConfigurationService>(out _, (m, _) => m.Name == "get_Options" ? options : null),
            new InfrastructureBroker(_container), new AppBroker(_container));
    }

    public void Dispose()
    {
        // Restores the container first, then removes the resources and the theme in the reverse of
        // the order they were added.
        DependencyResolver.Container = _previous;
        Application.Current!.Resources.MergedDictionaries.Remove(_resources);
        Application.Current.Styles.Remove(_theme);
    }

    /// <summary>
    /// Publishes the clip through the container's event manager as the player's new content. It
    /// then runs queued UI jobs so that work posted to the dispatcher finishes before the caller
    /// checks anything.
    /// </summary>
    private void Play(CustomerClipRowBaseViewModel clip)
    {
        _container.GetService<IEventManager>().GetEvent<MediaPlayerContentChangedEvent>()
            .Publish(new MediaPlayerContentChangedEventArgs { NewContent = clip });
        Dispatcher.UIThread.RunJobs();
    }

    [AvaloniaFact]
    public void A_clips_sport_fills_the_tool_library_and_the_bar_takes_its_initial_tools()
    {
        Play(new Clip("Basketball"));

        // Basketball's library holds a Sticker tool. The bar shows the tools flagged IsInitial in
        // library order, which leaves Arrow line out.
        Assert.Contains(_canvas.DefaultOverlayLibraryItems, t => t.Name == "Sticker");
        Assert.Equal(_canvas.DefaultOverlayLibraryItems.Where(t => t.IsInitial).Select(t => t.Name),
            _canvas.TextOverlayMenuTools.Select(t => t.Name));
        Assert.DoesNotContain(_canvas.TextOverlayMenuTools, t => t.Name == "Arrow line");
    }

    // A circle drawn over the player is selected once made: every property group of the bar reads it (the
    // sticker group finds no sticker in it).
    [AvaloniaFact]
    public void A_circle_drawn_on_the_canvas_is_selected_once_made()
    {
        Play(new Clip("Basketball"));
        // The circle is added to Shapes before OnShapeCreated is called, as the canvas expects for
        // a finished drawing.
        var circle = _canvas.CreateNewShape(ShapeType.Circle);
        _canvas.Shapes.Add(circle);
        _canvas.OnShapeCreated(circle);

        Assert.Same(circle, Assert.Single(_canvas.SelectedShapes));
    }

    [AvaloniaFact]
    public void A_tool_clicked_in_the_bar_with_the_platform_modifier_held_is_armed()
    {
        Play(new Clip("Basketball"));
        // Layout is forced and queued jobs run before the buttons are searched, so the bar's
        // buttons exist and have bounds.
        var window = new Window { Content = new TextOverlayBar { DataContext = _canvas }, Width = 1400, Height = 600 };
        window.Show();
        window.UpdateLayout();
        Dispatcher.UIThread.RunJobs();

        // The Circle button is found by its content, and its centre is turned into window
        // coordinates for the pointer events.
        var circle = window.GetVisualDescendants().OfType<TextOverlayMenuButton>().Single(b => Equals(b.Content, "Circle"));
        var point = circle.TranslatePoint(new Point(circle.Bounds.Width / 2, circle.Bounds.Height / 2), window)!.Value;
        // Ctrl held, as the hot-key behaviour records a key going down.
        DependencyResolver.Get<KeyboardWatcher>().ProcessKeyDown(new KeyEventArgs { Key = Avalonia.Input.Key.LeftCtrl, KeyModifiers = KeyModifiers.Control });
        // The modifier is read between press and release. The provider has to report the platform
        // command key from the key the watcher processed, not from the pointer's modifiers alone.
        window.MouseDown(point, MouseButton.Left, RawInputModifiers.Control);
        Assert.True(DependencyResolver.Get<IKeyboardStateProvider>().GetCurrentModifiers().HasPlatformCmd());
        window.MouseUp(point, MouseButton.Left, RawInputModifiers.Control);
        Dispatcher.UIThread.RunJobs();

        // Arming shows in two places: the shape type drawn next, and the customized tool menu
        // entry named Circle.
        Assert.Equal(ShapeType.Circle, _canvas.NewShapeType);
        Assert.Equal("Circle", _canvas.CustomizedToolMenu?.Name);
        // Closes the window this test showed, since Dispose does not.
        window.Close();
    }

    // The edit text overlay hot key's request opens the bar's text box focused, which pauses the player; the text
    // typed there becomes the clip's text overlay, and Enter closes the box.
    [AvaloniaFact]
    public void Text_typed_in_the_bars_text_box_becomes_the_clips_text_overlay()
    {
        var clip = new Clip("Basketball");
        Play(clip);
        var window = new Window { Content = new TextOverlayBar { DataContext = _canvas }, Width = 1400, Height = 600 };
        window.Show();
        Dispatcher.UIThread.RunJobs();

        _canvas.RequestOpenEditTextOverlayFlyout();
        Dispatcher.UIThread.RunJobs();
        // After the jobs run, the flyout's text box should hold focus, and the recorded player
        // calls should include Pause.
        var box = Assert.IsType<Pelberia.Themes.Avalonia.Controls.TextBoxEx>(window.FocusManager?.GetFocusedElement());
        Assert.Contains(_playerCalls, c => c.Method == "Pause");
        // Text and keys go to the top level that holds the box, which is the flyout's popup rather
        // than the window.
        var popup = TopLevel.GetTopLevel(box)!;
        popup.KeyTextInput("Hands up");
        popup.KeyPress(Avalonia.Input.Key.Enter, RawInputModifiers.None, PhysicalKey.Enter, null);
        Dispatcher.UIThread.RunJobs();

        Assert.Equal("Hands up", clip.SimpleTextOverlay);
        // Enter both commits the text and closes the flyout.
        Assert.False(_canvas.IsEditTextOverlayButtonFlyoutOpen);
        window.Close();
    }
}
