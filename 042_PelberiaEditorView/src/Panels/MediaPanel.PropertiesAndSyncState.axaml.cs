/*
 * Declares four styled properties on MediaPanel for time text and pointer-over flags, and builds
 * in code one grid cell that shows a media item's sync state. BuildSyncStateCell nests grids whose
 * visibility is bound to the data context's IsSyncUnavailable, IsLive and MediaSyncState, so the
 * data context decides which view is shown. Each state view tests MediaSyncState with SyncStateIs
 * or SyncStateIsAny, which turn enum comparisons into bool bindings. Its buttons bind
 * StartDownloadCommand or StopDownloadCommand. Named parts are registered in the caller's name
 * scope after the tree is built.
 */
using System;
using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Automation.Provider;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Threading;
using Pelberia.Client.Media;

namespace Pelberia.Editor.View.Panels;

public partial class MediaPanel : UserControl
{
    /// <summary>
    /// Time text tied to the pointer position; registered with no default, so it reads null until
    /// something sets it.
    /// </summary>
    public static readonly StyledProperty<string> TextMouseOverTimeProperty =
        AvaloniaProperty.Register<MediaPanel, string>(nameof(TextMouseOverTime));

    /// <summary>
    /// Time text for the media itself; like the property above, it starts as null.
    /// </summary>
    public static readonly StyledProperty<string> TextMediaTimeProperty =
        AvaloniaProperty.Register<MediaPanel, string>(nameof(TextMediaTime));

    /// <summary>
    /// Flag for the pointer being over the text; it defaults to false.
    /// </summary>
    public static readonly StyledProperty<bool> IsMouseOverTextProperty = AvaloniaProperty.Register<MediaPanel, bool>(
        nameof(IsMouseOverText));

    /// <summary>
    /// Flag for the pointer being over the whole panel; it also defaults to false.
    /// </summary>
    public static readonly StyledProperty<bool> IsMouseOverPanelProperty =
        AvaloniaProperty.Register<MediaPanel, bool>(nameof(IsMouseOverPanel));

    public string TextMouseOverTime
    {
        get => GetValue(TextMouseOverTimeProperty);
        set => SetValue(TextMouseOverTimeProperty, value);
    }

    public string TextMediaTime
    {
        get => GetValue(TextMediaTimeProperty);
        set => SetValue(TextMediaTimeProperty, value);
    }

    public bool IsMouseOverText
    {
        get => GetValue(IsMouseOverTextProperty);
        set => SetValue(IsMouseOverTextProperty, value);
    }

    public bool IsMouseOverPanel
    {
        get => GetValue(IsMouseOverPanelProperty);
        set => SetValue(IsMouseOverPanelProperty, value);
    }

    /// <summary>
    /// Builds a new binding on MediaSyncState that is true only when it equals the given state. The
    /// converter is looked up as a resource at the time this is called, so if it cannot be resolved
    /// the cast yields null and the binding runs with no converter.
    /// </summary>
    private Binding SyncStateIs(MediaSyncJobState state)
    {
        return new Binding("MediaSyncState")
        {
            Converter = this.FindResource("MatchingEnumToBoolConverter") as IValueConverter,
            ConverterParameter = state
        };
    }

    /// <summary>
    /// Combines one OneWay state test per entry with a logical Or, so the result is true when
    /// MediaSyncState equals any of the given states. With no states the Or has no inputs to combine.
    /// </summary>
    private MultiBinding SyncStateIsAny(params MediaSyncJobState[] states)
    {
        var binding = new MultiBinding { Converter = BoolConverters.Or };
        foreach (var state in states)
        {
            var stateBinding = SyncStateIs(state);
            // OneWay keeps each inner binding from writing back to MediaSyncState, whatever mode
            // the target property would choose by default.
            stateBinding.Mode = BindingMode.OneWay;
            binding.Bindings.Add(stateBinding);
        }

        return binding;
    }

    /// <summary>
    /// Builds the cell tree bottom-up, then registers its named parts in nameScope. The caller
    /// supplies the scope, and the data context's paths are resolved when the cell is attached.
    /// </summary>
    private Control BuildSyncStateCell(INameScope nameScope)
    {
        // Opaque red rounded marker, shown only while IsLive is true. The data paths in this tree
        // are relative, so they resolve against the cell's data context.
        var liveBorder = new Border
        {
            Margin = new Thickness(1),
            BorderBrush = new ImmutableSolidColorBrush(0xFFFF0000),
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(6),
            [!Visual.IsVisibleProperty] = new Binding("IsLive"),
            Child = new TextBlock
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Text = "Live"
            }
        };

        // The range is fixed at 0 to 100, so DownloadProgress is taken as a percentage. The "!"
        // path negates IsLive, hiding the bar for live items.
        var progressDownload = new ProgressBar
        {
            Name = "progressDownload",
            BorderThickness = new Thickness(0),
            [!Visual.IsVisibleProperty] = new Binding("!IsLive"),
            Maximum = 100,
            Minimum = 0,
            [!RangeBase.ValueProperty] = new Binding("DownloadProgress")
        };

        // This rectangle shares the grid cell with the bar and is drawn over it. It takes the
        // templated parent's Background at 0.8 opacity, so the bar shows through faintly.
        var mouseOverLayer = new Rectangle
        {
            Name = "MouseOverLayer",
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch,
            [!Shape.FillProperty] = new TemplateBinding(TemplatedControl.BackgroundProperty),
            Opacity = 0.8
        };

        var stopLink = new TextBlock
        {
            Name = "stopLink",
            Classes = { "HyperLink" },
            VerticalAlignment = VerticalAlignment.Center,
            Text = "Stop"
        };

        var progressText = new StackPanel
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            Orientation = Orientation.Horizontal,
            Spacing = 2,
            Children =
            {
                new TextBlock
                {
                    // Shows the same DownloadProgress value as the bar, followed by a separate "%"
                    // text. Its foreground comes from the templated parent.
                    Classes = { "txtProgress" },
                    VerticalAlignment = VerticalAlignment.Center,
                    [!TextBlock.ForegroundProperty] = new TemplateBinding(TemplatedControl.ForegroundProperty),
                    [!TextBlock.TextProperty] = new Binding("DownloadProgress")
                },
                new TextBlock
                {
                    Classes = { "txtProgress" },
                    VerticalAlignment = VerticalAlignment.Center,
                    [!TextBlock.ForegroundProperty] = new TemplateBinding(TemplatedControl.ForegroundProperty),
                    Text = "%"
                },
                new Button
                {
                    Classes = { "ForHyperLink" },
                    [!Button.CommandProperty] = new Binding("StopDownloadCommand"),
                    Content = stopLink
                }
            }
        };

        // Visible for Downloading or Processing. Children draw in order, so the text row sits
        // above the overlay, which sits above the bar.
        var progressGrid = new Grid
        {
            [!Visual.IsVisibleProperty] = SyncStateIsAny(MediaSyncJobState.Downloading, MediaSyncJobState.Processing),
            Children = { progressDownload, mouseOverLayer, progressText }
        };

        var cancelLink = new TextBlock
        {
            Name = "cancelLink",
            Classes = { "HyperLink" },
            VerticalAlignment = VerticalAlignment.Center,
            Text = "Cancel"
        };

        // Queued view; its Cancel button runs the same StopDownloadCommand as the Stop button in
        // the progress view.
        var txtPending = new StackPanel
        {
            Name = "txtPending",
            HorizontalAlignment = HorizontalAlignment.Center,
            Orientation = Orientation.Horizontal,
            Children =
            {
                new TextBlock
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    [!TextBlock.ForegroundProperty] = new TemplateBinding(TemplatedControl.ForegroundProperty),
                    Text = "Queued"
                },
                new Button
                {
                    Classes = { "ForHyperLink" },
                    [!Button.CommandProperty] = new Binding("StopDownloadCommand"),
                    Content = cancelLink
                }
            }
        };

        var pendingGrid = new Grid
        {
            [!Visual.IsVisibleProperty] = SyncStateIs(MediaSyncJobState.Queued),
            Children = { txtPending }
        };

        var startLink = new TextBlock
        {
            Name = "startLink",
            Classes = { "HyperLink" },
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            Text = "Start"
        };

        // The Start button appears for Canceled or NotStarted and runs StartDownloadCommand.
        var startContent = new ContentControl
        {
            [!Visual.IsVisibleProperty] = SyncStateIsAny(MediaSyncJobState.Canceled, MediaSyncJobState.NotStarted),
            Content = new Button
            {
                Classes = { "ForHyperLink" },
                [!Button.CommandProperty] = new Binding("StartDownloadCommand"),
                Content = startLink
            }
        };

        // Percentage shown once sync is Completed. Both texts are not hit-testable, so pointer
        // events reach the enclosing grid.
        var txtState = new StackPanel
        {
            Name = "txtState",
            HorizontalAlignment = HorizontalAlignment.Center,
            Orientation = Orientation.Horizontal,
            Children =
            {
                new TextBlock
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    IsHitTestVisible = false,
                    [!TextBlock.TextProperty] = new Binding("DownloadProgress")
                },
                new TextBlock
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    IsHitTestVisible = false,
                    Text = "%"
                }
            }
        };

        // Shown only for Completed, with MediaSyncError as the tooltip. The text is not
        // hit-testable, so the pointer passes through to this grid, which shows the tooltip.
        var root = new Grid
        {
            Name = "root",
            [!Visual.IsVisibleProperty] = SyncStateIs(MediaSyncJobState.Completed),
            [!ToolTip.TipProperty] = new Binding("MediaSyncError"),
            Children = { txtState }
        };

        // Separate Start link for the failed view, registered under its own name so it can be told
        // apart from startLink.
        var startFailedLink = new TextBlock
        {
            Name = "startFailedLink",
            Classes = { "HyperLink" },
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            Text = "Start"
        };

        // Visible for Failed or TimedOut, with MediaSyncError as the tooltip on the row.
        // ErrorBrush is looked up once at build time; if it is not found, the cast gives null.
        var failedContent = new ContentControl
        {
            [!Visual.IsVisibleProperty] = SyncStateIsAny(MediaSyncJobState.Failed, MediaSyncJobState.TimedOut),
            Content = new StackPanel
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Orientation = Orientation.Horizontal,
                [!ToolTip.TipProperty] = new Binding("MediaSyncError"),
                Children =
                {
                    new TextBlock
                    {
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center,
                        Foreground = this.FindResource("ErrorBrush") as IBrush,
                        Text = "Failed  "
                    },
                    new Button
                    {
                        Classes = { "ForHyperLink" },
                        [!Button.CommandProperty] = new Binding("StartDownloadCommand"),
                        Content = startFailedLink
                    }
                }
            }
        };

        // stateGrid binds to !IsLive and liveBorder to IsLive, so when content is visible exactly
        // one of the two is shown.
        var stateGrid = new Grid
        {
            [!Visual.IsVisibleProperty] = new Binding("!IsLive"),
            Children = { progressGrid, pendingGrid, startContent, root, failedContent }
        };

        // When sync is unavailable, this hides both the live marker and every state view, whatever
        // MediaSyncState holds.
        var contentGrid = new Grid
        {
            [!Visual.IsVisibleProperty] = new Binding("!IsSyncUnavailable"),
            Children = { liveBorder, stateGrid }
        };

        // One-pixel column divider with no Fill set here; the name lets it be found through the
        // name scope.
        var rightGridLine = new Rectangle
        {
            Name = "PART_RightGridLine",
            Width = 1,
            VerticalAlignment = VerticalAlignment.Stretch
        };
        // Column 1 is the Auto column, so the divider keeps its 1-pixel width and contentGrid
        // takes the remaining star width.
        Grid.SetColumn(rightGridLine, 1);

        // The background is fully transparent (alpha 00), so nothing is drawn. Because it is
        // non-null, the whole cell area still takes pointer hits, not only the spots covered by
        // children.
        var cell = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            Background = new ImmutableSolidColorBrush(0x00FFFFFF),
            Children = { contentGrid, rightGridLine }
        };

        // Names are registered only after every element exists. Avalonia's NameScope rejects a
        // name that is already mapped to a different element, so each built cell needs a scope
        // that does not yet hold these names.
        nameScope.Register("progressDownload", progressDownload);
        nameScope.Register("MouseOverLayer", mouseOverLayer);
        nameScope.Register("stopLink", stopLink);
        nameScope.Register("txtPending", txtPending);
        nameScope.Register("cancelLink", cancelLink);
        nameScope.Register("startLink", startLink);
        nameScope.Register("root", root);
        nameScope.Register("txtState", txtState);
        nameScope.Register("startFailedLink", startFailedLink);
        nameScope.Register("PART_RightGridLine", rightGridLine);

        // Only the outer grid is returned; callers reach inner parts through the name scope.
        return cell;
    }
}
