/*
 * Builds the cell template for the playlist grid's clip column, one visual tree per row, each
 * bound to that row's CustomerClipRowBaseViewModel. The template is a two-column grid. The wide
 * column stacks several layers in one spot: a download progress bar, a thin watched-progress bar,
 * the play, error, order and group icons, the coloured badge strips and a corner marker. The
 * narrow column holds a one-pixel grid line. Every data binding resolves against the row's
 * DataContext, except the background and the group icon fill, which CreateCellBinding takes from
 * the DataGridCell hosting the template.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using Pelberia.Client.Media;
using Pelberia.Editor.ViewModel.Panels;
using System;
using System.Reactive.Linq;
using System.Threading;
using Path = Avalonia.Controls.Shapes.Path;

namespace Pelberia.Editor.View.Panels
{
    public partial class PlaylistPanel : PanelBase<PlaylistPanelViewModel, CustomerClipRowBaseViewModel>, IDisposable
    {
        //------------------------------------------------------------------------------------------
        //
        // INJECTED FIELDS
        //
        //------------------------------------------------------------------------------------------

        private readonly IPlaylistClientExtension _playlistClientExtension;
        private readonly ILogger _logger;

        //------------------------------------------------------------------------------------------
        //
        // FIELDS
        //
        //------------------------------------------------------------------------------------------

        private readonly CancellationTokenSource _cancellationTokenSource;

        //------------------------------------------------------------------------------------------
        //
        // PROPERTIES
        //
        //------------------------------------------------------------------------------------------

        //------------------------------------------------------------------------------------------
        //
        // COMMANDS
        //
        //------------------------------------------------------------------------------------------

        //------------------------------------------------------------------------------------------
        //
        // EVENTS
        //
        //------------------------------------------------------------------------------------------

        //------------------------------------------------------------------------------------------
        //
        // PUBLIC METHODS
        //
        //------------------------------------------------------------------------------------------

        //------------------------------------------------------------------------------------------
        //
        // PRIVATE METHODS
        //
        //------------------------------------------------------------------------------------------

        private IDataTemplate CreateClipCellTemplate()
        {
            // Runs once per row the grid creates. Bindings are paths resolved against the row's
            // DataContext, so the clip argument itself is never read. Named parts go into
            // nameScope so styles and lookups can find them inside this row's tree.
            return new FuncDataTemplate<CustomerClipRowBaseViewModel>((clip, nameScope) =>
            {
                // In "*,Auto", the star column takes whatever width the auto column leaves. The
                // auto column is sized only by the one-pixel grid line added at the end.
                var root = new Grid
                {
                    Name = "root",
                    ColumnDefinitions = new ColumnDefinitions("*,Auto")
                };
                nameScope.Register("root", root);
                // Takes the Background of the enclosing DataGridCell, so the cell's own colouring
                // (for example on selection) fills the whole template.
                root.Bind(Panel.BackgroundProperty, CreateCellBinding(nameof(DataGridCell.Background)));

                // This grid has no row or column definitions, so every child shares a single cell.
                // Later children draw on top of earlier ones, which makes the order of the Add
                // calls below the layering order.
                var content = new Grid();
                root.Children.Add(content);
                // The cell-wide tooltip shows the same MediaSyncError that switches on the error
                // marker, so hovering a failed row explains the failure.
                content.Bind(ToolTip.TipProperty, new Binding("MediaSyncError"));

                // Download progress
                var progressDownload = new ProgressBar { Name = "progressDownload" };
                content.Children.Add(progressDownload);
                nameScope.Register("progressDownload", progressDownload);
                Grid.SetRow(progressDownload, 0);
                Grid.SetColumn(progressDownload, 0);
                // The "!" prefix negates the bound value, so group rows never show a download bar.
                progressDownload.Bind(Visual.IsVisibleProperty, new Binding("!IsGroup"));
                // With the range fixed at 0 to 100, DownloadProgress is read as a percentage. A
                // value of 40 fills 40% of the bar.
                progressDownload.Maximum = 100;
                progressDownload.Minimum = 0;
                progressDownload.Bind(RangeBase.ValueProperty, new Binding("DownloadProgress"));

                // Watched progress
                var progressClipWatched = new ProgressBar
                {
                    Name = "progressClipWatched",
                    Height = 1,
                    VerticalAlignment = VerticalAlignment.Bottom,
                    Background = new ImmutableSolidColorBrush(Color.Parse("#00FFFFFF")),
                    Foreground = new ImmutableSolidColorBrush(Color.Parse("#FF88A7DA"))
                };
                content.Children.Add(progressClipWatched);
                nameScope.Register("progressClipWatched", progressClipWatched);
                progressClipWatched.Bind(Visual.IsVisibleProperty, new Binding("IsWatchedPercentSupported"));
                progressClipWatched.Maximum = 100;
                progressClipWatched.Minimum = 0;
                // For a null or unresolvable WatchedPercent, the binding falls back to "0", which
                // is converted to the double Value, so the bar draws empty instead of keeping a
                // stale value.
                progressClipWatched.Bind(RangeBase.ValueProperty, new Binding("WatchedPercent")
                {
                    TargetNullValue = "0",
                    FallbackValue = "0"
                });

                // Icons and order
                var iconPanel = new StackPanel
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Orientation = Orientation.Horizontal
                };
                content.Children.Add(iconPanel);

                // FindResource searches upward from this panel. The "as Geometry" cast leaves Data
                // null if the key is missing, and then the icon draws nothing.
                var playIcon = new Path
                {
                    Name = "playIcon",
                    Width = 15,
                    Height = 15,
                    Margin = new Thickness(0, 0, 5, 0),
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Data = this.FindResource("VideoPlaying") as Geometry,
                    IsHitTestVisible = false
                };
                // Adds a class name that styles can select on. IsHitTestVisible false lets pointer
                // input reach the cell underneath.
                playIcon.Classes.Add("JumpInWhenVisible");
                iconPanel.Children.Add(playIcon);
                nameScope.Register("playIcon", playIcon);
                playIcon.Bind(Visual.IsVisibleProperty, new Binding("IsActive"));

                var mediaErrorIcon = new Path
                {
                    Name = "mediaErrorIcon",
                    Width = 16,
                    Height = 16,
                    Margin = new Thickness(0, 0, 5, 0),
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Data = this.FindResource("ErrorIndicator") as Geometry,
                    Fill = this.FindResource("ErrorColor") as IBrush,
                    IsHitTestVisible = false
                };
                mediaErrorIcon.Classes.Add("JumpInWhenVisible");
                iconPanel.Children.Add(mediaErrorIcon);
                nameScope.Register("mediaErrorIcon", mediaErrorIcon);
                // The three inputs are OR-ed together: state Failed, state Canceled, or any
                // non-null MediaSyncError. So a row whose state matches neither enum value but
                // still carries an error text also shows the icon.
                var errorVisibility = new MultiBinding { Converter = BoolConverters.Or };
                errorVisibility.Bindings.Add(new Binding("MediaSyncState")
                {
                    Converter = this.FindResource("MatchingEnumToBoolConverter") as IValueConverter,
                    ConverterParameter = MediaSyncJobState.Failed
                });
                errorVisibility.Bindings.Add(new Binding("MediaSyncState")
                {
                    Converter = this.FindResource("MatchingEnumToBoolConverter") as IValueConverter,
                    ConverterParameter = MediaSyncJobState.Canceled
                });
                errorVisibility.Bindings.Add(new Binding("MediaSyncError")
                {
                    Converter = this.FindResource("ValueNotNullToBoolConverter") as IValueConverter
                });
                mediaErrorIcon.Bind(Visual.IsVisibleProperty, errorVisibility);

                var orderText = new TextBlock
                {
                    Name = "orderText",
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    IsHitTestVisible = false
                };
                // The order text and the group icon sit side by side in the same panel, but they
                // are bound to IsGroup in opposite senses. A clip row therefore shows its Order
                // and a group row shows the group icon, never both.
                iconPanel.Children.Add(orderText);
                nameScope.Register("orderText", orderText);
                orderText.Bind(Visual.IsVisibleProperty, new Binding("!IsGroup"));
                orderText.Bind(TextBlock.TextProperty, new Binding("Order"));

                var groupIcon = new Path
                {
                    Name = "groupIcon",
                    Width = 16,
                    Height = 14,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Data = this.FindResource("GroupIcon") as Geometry
                };
                iconPanel.Children.Add(groupIcon);
                nameScope.Register("groupIcon", groupIcon);
                // Matching the cell's Foreground keeps the icon the same colour as the cell text
                // in every cell state.
                groupIcon.Bind(Shape.FillProperty, CreateCellBinding(nameof(DataGridCell.Foreground)));
                groupIcon.IsHitTestVisible = false;
                groupIcon.Bind(Visual.IsVisibleProperty, new Binding("IsGroup"));

                // State indicators
                var indicatorPanel = new StackPanel
                {
                    MinWidth = 15,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    Background = new ImmutableSolidColorBrush(Color.Parse("#00FFFFFF"))
                };
                // The alpha of zero in the background keeps this strip invisible while still
                // making its whole area hit-testable. That lets the BadgesToolTip appear anywhere
                // over the strip, not only over the visible bars.
                content.Children.Add(indicatorPanel);
                indicatorPanel.Bind(Visual.IsVisibleProperty, new Binding("!IsGroup"));
                indicatorPanel.Orientation = Orientation.Horizontal;
                indicatorPanel.Bind(ToolTip.TipProperty, new Binding("BadgesToolTip"));

                // This bar has no Height and stretches vertically, so it runs the full row height,
                // unlike the 10-pixel badges after it. Its colour comes from HasUnreadMessages
                // through the converter, while HasMessages decides whether it shows at all.
                var messageIndicator = new Rectangle
                {
                    Width = 3,
                    Margin = new Thickness(0, 0, 1, 0),
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Stretch
                };
                indicatorPanel.Children.Add(messageIndicator);
                messageIndicator.Bind(Shape.FillProperty, new Binding("HasUnreadMessages")
                {
                    Converter = this.FindResource("UnreadToMessageIndicatorBrushConverter") as IValueConverter
                });
                messageIndicator.Bind(Visual.IsVisibleProperty, new Binding("HasMessages"));

                // Each of the remaining badges is 3 by 10 pixels and top-aligned, with a 1-pixel
                // gap to the right. They appear left to right in Add order, and only those whose
                // flag is true take space.
                var annotationIndicator = new Rectangle
                {
                    Width = 3,
                    Height = 10,
                    Margin = new Thickness(0, 0, 1, 5),
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Top,
                    Fill = this.FindResource("H7") as IBrush
                };
                indicatorPanel.Children.Add(annotationIndicator);
                annotationIndicator.Bind(Visual.IsVisibleProperty, new Binding("HasTextOverlay"));

                var flaggedIndicator = new Rectangle
                {
                    Width = 3,
                    Height = 10,
                    Margin = new Thickness(0, 0, 1, 5),
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Top,
                    Fill = new ImmutableSolidColorBrush(Color.Parse("#FFD32F2F"))
                };
                indicatorPanel.Children.Add(flaggedIndicator);
                flaggedIndicator.Bind(Visual.IsVisibleProperty, new Binding("IsFlagged"));

                var sharedIndicator = new Rectangle
                {
                    Width = 3,
                    Height = 10,
                    Margin = new Thickness(0, 0, 1, 5),
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Top,
                    Fill = new ImmutableSolidColorBrush(Color.Parse("#FF388E3C"))
                };
                indicatorPanel.Children.Add(sharedIndicator);
                // This badge's visibility follows the IsSlide flag of the row.
                sharedIndicator.Bind(Visual.IsVisibleProperty, new Binding("IsSlide"));

                // Corner marker
                var cornerPanel = new StackPanel
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Top,
                    Orientation = Orientation.Horizontal
                };
                // Aligned right and top within the content grid, so the marker sits in the cell's
                // top-right corner.
                content.Children.Add(cornerPanel);

                // The path runs from (0,0) to (10,0) to (10,10) and closes. That makes a right
                // triangle whose right angle sits at the top-right, filling the corner of a
                // 10-by-10 square.
                var cornerMarker = new Path
                {
                    Width = 10,
                    Height = 10,
                    Data = Geometry.Parse("M0,0 L10,0 L10,10 Z"),
                    Fill = new ImmutableSolidColorBrush(Color.Parse("#FFFFFF00"))
                };
                cornerPanel.Children.Add(cornerMarker);
                cornerMarker.Bind(Visual.IsVisibleProperty, new Binding("HasTrimming"));

                // Being the only child of the Auto column, this 1-pixel rectangle sets that
                // column's width.
                var rightGridLine = new Rectangle
                {
                    Name = "PART_RightGridLine",
                    Width = 1,
                    VerticalAlignment = VerticalAlignment.Stretch
                };
                root.Children.Add(rightGridLine);
                // Registering the PART_ name makes the line reachable by name from styles and code
                // working on this row's name scope.
                nameScope.Register("PART_RightGridLine", rightGridLine);
                Grid.SetColumn(rightGridLine, 1);
                // The opacity comes from IsGroup through the inverted converter, so group rows and
                // clip rows draw this line differently.
                rightGridLine.Bind(Visual.OpacityProperty, new Binding("IsGroup")
                {
                    Converter = this.FindResource("InvertedBoolToOpacityConverter") as IValueConverter
                });

                // The root grid becomes the cell content, and the name scope registrations above
                // belong to it.
                return root;
            });
        }

        /// <summary>
        /// Walks up the tree from the bound control to the nearest DataGridCell and reads the named
        /// property there. This lets template parts follow the cell's own Background or Foreground.
        /// Without such an ancestor, the binding finds no source and produces no value.
        /// </summary>
        private static Binding CreateCellBinding(string path)
        {
            return new Binding(path)
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
                {
                    AncestorType = typeof(DataGridCell)
                }
            };
        }
    }
}
