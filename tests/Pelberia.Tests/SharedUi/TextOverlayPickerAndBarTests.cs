/*
 * Shows the text overlay's colour picker and overlay bar in headless Avalonia windows and works
 * them by clicks or by running their commands. Each test adds the Fluent theme for its run and
 * removes it afterwards. The bar test also adds the Editor's resources and puts its own container
 * in DependencyResolver.Container. It restores both in a finally block so later tests see the
 * previous ones.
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
using Pelberia.Client.Controls.Avalonia.Controls;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.TextOverlay.Avalonia.Controls;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Editor;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Events.Reactive;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs.TextOverlays;
using Pelberia.Editor.ViewModel.Services;
using Pelberia.Themes.Avalonia.Controls;
using SkiaSharp;

using static Pelberia.Tests.VideoExpress.LoginViewModelTests;
using ColorPicker = Pelberia.Client.Controls.TextOverlay.Avalonia.Controls.ColorPicker;
using Sport = LanvaLix.Sport.Sport;

namespace Pelberia.Tests.SharedUi;

// The text overlay's shared controls: the colour picker hands on the colour and fill style picked
// in it, and the text overlay bar arms the shape tool picked in it on the canvas.
public class TextOverlayPickerAndBarTests : IDisposable
{
    // The views are shown under the Fluent theme the programs take; the items controls take their
    // templates only from the application's styles.
    private readonly FluentTheme _theme = new();

    /// <summary>
    /// xUnit builds a fresh instance for each test and disposes it after, so the theme is added and
    /// removed around every test.
    /// </summary>
    public TextOverlayPickerAndBarTests() => Application.Current!.Styles.Add(_theme);

    public void Dispose() => Application.Current!.Styles.Remove(_theme);

    /// <summary>
    /// Laying out and running the dispatcher's jobs before returning makes the visual tree and its
    /// bounds ready for the lookups and clicks that follow.
    /// </summary>
    private static Window Show(Control content)
    {
        var window = new Window { Content = content, Width = 1000, Height = 600 };
        window.Show();
        window.UpdateLayout();
        Dispatcher.UIThread.RunJobs();
        return window;
    }

    /// <summary>
    /// Presses and releases the left button at the control's centre, translated into window
    /// coordinates; running the jobs lets the handlers' queued work finish before the test asserts.
    /// </summary>
    private static void Click(Window window, Control control)
    {
        var point = control.TranslatePoint(new Point(control.Bounds.Width / 2, control.Bounds.Height / 2), window)!.Value;
        window.MouseDown(point, MouseButton.Left);
        window.MouseUp(point, MouseButton.Left);
        Dispatcher.UIThread.RunJobs();
    }

    [AvaloniaFact]
    public void Picking_an_outline_colour_and_a_fill_style_hands_them_on()
    {
        var viewModel = new ColorPickerViewModel();
        var window = Show(new ColorPicker { DataContext = viewModel });

        // Takes the first palette and picks its swatch by the tooltip "Black".
        var black = window.GetVisualDescendants().OfType<ColorPickerPalette>().First()
            .GetVisualDescendants().OfType<Button>().First(b => Equals(ToolTip.GetTip(b), "Black"));
        Click(window, black);

        Assert.Equal(SKColors.Black, viewModel.Outline.Paint.Color);
        // A palette click sets only the outline; the fill keeps no colour.
        Assert.Null(viewModel.Fill.Paint.Color);

        // Switches to the second tab, which holds the fill style buttons, by setting the index
        // instead of clicking the tab header.
        window.GetVisualDescendants().OfType<TabControl>().Single().SelectedIndex = 1;
        Dispatcher.UIThread.RunJobs();
        var styles = window.GetVisualDescendants().OfType<ImageRadioButton>().ToList();
        var hatched = styles.Single(b => Equals(ToolTip.GetTip(b), "Hatched"));
        // Runs the button's command with its parameter, as a click would, instead of sending mouse
        // events.
        hatched.Command!.Execute(hatched.CommandParameter);
        Dispatcher.UIThread.RunJobs();

        Assert.Equal(FillStyle.Hatched, viewModel.FillStyleSelector.Selection.Value);
        // Exactly one style button is checked, and it is the Hatched one.
        Assert.Equal(["Hatched"], styles.Where(b => b.IsChecked == true).Select(b => ToolTip.GetTip(b)));
        // Every style button has its Data set.
        Assert.All(styles, b => Assert.NotNull(b.Data));
        window.Close();
    }

    [AvaloniaFact]
    public void Picking_a_shape_tool_in_the_bar_arms_it_on_the_canvas()
    {
        HotKey.Init(new AvaloniaHotKeyConfig());
        // The container is handed to the brokers below and also becomes
        // DependencyResolver.Container, so code that resolves from either sees the same event
        // manager and keyboard state.
        var container = new SplatDependencyInjectionContainer();
        container.RegisterSingleton<IEventManager>(() => new ReactiveEventManager());
        container.RegisterSingleton<IKeyboardStateProvider>(() => Fake<IKeyboardStateProvider>(out _));
        // This options object is what the user configuration service's handler returns for the
        // Options getter; for any other member that handler returns null.
        var options = Fake<IOptionsProvider>(out _);
        // The Editor's app resources, which hold the bar's icons.
        var resources = new ResourceInclude(new Uri("avares://Pelberia"))
        {
            Source = new Uri("avares://Pelberia/034_PelberiaThemesAvalonia/src/Themes/EditorPanelResources.axaml")
        };
        // The bar's icons resolve only while this dictionary is merged; the finally block removes
        // it.
        Application.Current!.Resources.MergedDictionaries.Add(resources);
        // The previous container is kept and put back in the finally block.
        var previous = DependencyResolver.Container;
        DependencyResolver.Container = container;
        try
        {
            var canvas = new TextOverlayCanvasViewModelEx(Fake<IPlatformDialogService>(out _), Fake<ITextOverlayMediaPlayer>(out _),
                new TextOverlayClickOperationsProvider(), new ImmediateSchedulers(), new ShapesClipboard(), new ShapeFactory(),
                Fake<ITextOverlayRegistryService>(out _), Fake<IBulkTextOverlayService>(out _),
                Fake<IUserConfigurationService>(out _, (m, _) => m.Name == "get_Options" ? options : null),
                new InfrastructureBroker(container), new AppBroker(container));
            // Only the Arrow tool from the sport's default set is added, so the bar shows a single
            // menu button.
            canvas.TextOverlayMenuTools.Add(canvas.CreateDefaultOverlayTools(new Sport { Id = "s1", Name = "Football" })
                .First(t => t.ShapeType == ShapeType.Arrow));
            var window = Show(new TextOverlayBar { DataContext = canvas });

            // Finds the bar's button by its content text "Arrow".
            var arrow = window.GetVisualDescendants().OfType<TextOverlayMenuButton>().Single(b => Equals(b.Content, "Arrow"));
            Click(window, arrow);

            Assert.Equal(ShapeType.Arrow, canvas.NewShapeType);
            // The canvas keeps the very tool object that was added, not a copy.
            Assert.Same(canvas.TextOverlayMenuTools[0], canvas.CustomizedToolMenu);
            window.Close();
        }
        finally
        {
            Application.Current.Resources.MergedDictionaries.Remove(resources);
            DependencyResolver.Container = previous;
        }
    }
}
