/*
 * The main editor window binds its view model's state and the shared layout options to controls
 * named in its markup. The view-model constructor loads the markup and then looks those controls
 * up. Reactive subscriptions push the content scale into a layout transform, push the layout
 * options into pane row heights and top column widths, and flag the split-pane areas as empty
 * while their panel groups are hidden. A drag of the row splitter writes the heights back and
 * saves them. Finally, the constructor shares the content scale with the view model, registers two
 * pointer class handlers for every Control, loads themes and registers the window with the app.
 */
using System;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using ReactiveUI;
using Pelberia.Client.Controls.Timeline.Styles;
using Pelberia.Editor.View.Dialogs;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.ViewModel.Main;
using Pelberia.Themes;
using Pelberia.Themes.Avalonia.Controls;
using Pelberia.Themes.Avalonia.Extensions;
using WindowBase = Pelberia.Editor.View.Dialogs.WindowBase;

namespace Pelberia.Editor.Avalonia.Views
{
    public partial class MainWindow : WindowBase
    {
        /// <summary>
        /// Passes false to the base and only loads the markup, so a window built this way gets no
        /// subscriptions or handlers.
        /// </summary>
        public MainWindow() : base(false)
        {
            InitializeComponent();
        }

        public MainWindow(MainWindowViewModel viewModel) : base(viewModel, true)
        {
            {
                // Must run before the FindControl calls below, which look names up in the loaded
                // markup.
                InitializeComponent();
                base.TitleInNativeMenu = "Synergy Editor";
                // View > Zoom In / Zoom Out scale the window's content; the layout options' pane heights
                // (theater mode's when the player is in theater mode) size the panes' top and bottom rows.
                var contentScaleHost = global::Avalonia.Controls.ControlExtensions.FindControl<LayoutTransformControl>(this, "ContentScaleHost");
                base.ContentScale.WhenAnyValue(x => x.Scale).Subscribe(scale => contentScaleHost.LayoutTransform = new ScaleTransform(scale, scale));
                // Only rows 0 and 2 are sized here; row 1 is never touched by this code.
                var paneRows = global::Avalonia.Controls.ControlExtensions.FindControl<Grid>(this, "PaneRows").RowDefinitions.ToArray();
                var layoutOptions = DependencyResolver.Get<LayoutOptionsViewModel>();
                layoutOptions.WhenAnyValue(x => x.TopPaneHeight, x => x.BottomPaneHeight)
                    .Subscribe(heights =>
                    {
                        paneRows[0].Height = heights.Item1.ToAvGridLength();
                        paneRows[2].Height = heights.Item2.ToAvGridLength();
                    });
                // A drag of the rows' splitter stores the rows' new heights in the layout options.
                global::Avalonia.Controls.ControlExtensions.FindControl<GridSplitter>(this, "RowSplitter").DragCompleted += (_, _) =>
                {
                    // The bottom height is read before either option is assigned. Setting
                    // TopPaneHeight fires the subscription above with the old BottomPaneHeight,
                    // which rewrites row 2 and would overwrite the dragged height.
                    var bottomPaneHeight = paneRows[2].Height.ToCommonGridLength();
                    layoutOptions.TopPaneHeight = paneRows[0].Height.ToCommonGridLength();
                    layoutOptions.BottomPaneHeight = bottomPaneHeight;
                    layoutOptions.SaveToSettings();
                };
                // The layout options' widths split the top row between the player and the top right
                // area, which takes no width while its group is hidden.
                var topColumns = global::Avalonia.Controls.ControlExtensions.FindControl<Grid>(this, "TopColumns").ColumnDefinitions.ToArray();
                // CombineLatest emits once both sources have a value, and WhenAnyValue supplies
                // the current one at once, so the columns are set immediately.
                layoutOptions.WhenAnyValue(x => x.TopLeftPaneWidth, x => x.TopRightPaneWidth)
                    .CombineLatest(viewModel.WhenAnyValue(x => x.TopRightPanelGroup.IsVisible))
                    .Subscribe(widths =>
                    {
                        topColumns[0].Width = widths.First.Item1.ToAvGridLength();
                        // With the top right group hidden, column 1 gets width 0, while column 0
                        // keeps its stored width.
                        topColumns[1].Width = widths.Second ? widths.First.Item2.ToAvGridLength() : new GridLength(0);
                    });

                var topLeftBottomContent = global::Avalonia.Controls.ControlExtensions.FindControl<SplitPaneContent>(this, "TopLeftBottomContent");
                var topRightContent = global::Avalonia.Controls.ControlExtensions.FindControl<SplitPaneContent>(this, "TopRightContent");
                var bottomLeftContent = global::Avalonia.Controls.ControlExtensions.FindControl<SplitPaneContent>(this, "BottomLeftContent");
                var bottomRightContent = global::Avalonia.Controls.ControlExtensions.FindControl<SplitPaneContent>(this, "BottomRightContent");
                var bottomContent = global::Avalonia.Controls.ControlExtensions.FindControl<SplitPaneContent>(this, "BottomContent");

                viewModel.WhenAnyValue(x => x.TopLeftBottomPanelGroup.IsVisible)
                    .Subscribe(isVisible =>
                    {
                        topLeftBottomContent.IsEmpty = !isVisible;
                    });

                viewModel.WhenAnyValue(x => x.TopRightPanelGroup.IsVisible)
                    .Subscribe(isVisible =>
                    {
                        topRightContent.IsEmpty = !isVisible;
                    });

                viewModel.WhenAnyValue(x => x.BottomLeftPanelGroup.IsVisible)
                    .Subscribe(isVisible =>
                    {
                        bottomLeftContent.IsEmpty = !isVisible;
                    });

                viewModel.WhenAnyValue(x => x.BottomRightPanelGroup.IsVisible)
                    .Subscribe(isVisible =>
                    {
                        bottomRightContent.IsEmpty = !isVisible;
                    });

                // The bottom areas' row collapses while both of its groups are hidden.
                viewModel.WhenAnyValue(x => x.BottomLeftPanelGroup.IsVisible, x => x.BottomRightPanelGroup.IsVisible)
                    .Subscribe(visible =>
                    {
                        // For example, left hidden and right visible gives IsEmpty false; only
                        // both hidden collapses the row.
                        bottomContent.IsEmpty = !visible.Item1 && !visible.Item2;
                    });
            }

            // The view model gets the same ContentScale instance whose Scale the transform
            // subscription follows.
            viewModel.ContentScale = base.ContentScale;
            SetupAlternateRightClickHandler();
            SetupClickTelemetryHandler();
            DependencyResolver.CreateInstance<ThemesViewModel>(Array.Empty<object>()).Load();
            base.LogoProvider = DependencyResolver.Get<ILogoProvider>();
            ((App)Application.Current).SetMainWindow(this);
            Pelberia.Editor.View.AvaloniaExtensions.AddSkiaColors(Application.Current.Resources, typeof(TimelineStyles));
        }

        private void InitializeComponent() => global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);

        private static void SetupAlternateRightClickHandler()
        {
            // Registered for every Control, with handledEventsToo true, so it sees presses that
            // are already handled.
            InputElement.PointerPressedEvent.AddClassHandler<Control>((s, e) =>
            {
                if (Pelberia.Themes.Avalonia.AvaloniaExtensions.IsAlternateRightClick(e))
                {
                    // Raises ContextRequested on the pressed control and copies back its Handled
                    // flag. The press is consumed only if a context handler took it.
                    var args = new ContextRequestedEventArgs(e);
                    s.RaiseEvent(args);
                    e.Handled = args.Handled;
                }
            }, RoutingStrategies.Direct | RoutingStrategies.Bubble, true);
        }

        private void SetupClickTelemetryHandler()
        {
            // Every pointer release on a control with a non-empty automation name is reported by
            // that name, even after handling. Unnamed controls are skipped.
            InputElement.PointerReleasedEvent.AddClassHandler<Control>((sender, _) =>
            {
                string name = AutomationProperties.GetName(sender);
                if (string.IsNullOrEmpty(name))
                {
                    return;
                }

                ViewModel.TraceButtonClicked(name);
            }, RoutingStrategies.Bubble, true);
        }
    }
}
