/*
 * Builds in code the content of one name cell in the source-edit grid, with every binding
 * resolving against the cell's data context. The root DockPanel holds three parts: a left strip
 * with a message bar and an unseen dot, a right strip of status indicators (published, share,
 * live, and sync progress with a cancel button), and a name area with an icon, a modified asterisk
 * and the name. Converters, brushes and geometries are looked up as resources through this panel.
 * The share indicator reads a sibling element by name, so it depends on the name scope the caller
 * passes in.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Threading;
using Pelberia.Editor.ViewModel.Panels;
using System;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm;
using ReactiveUI;
using Avalonia.Controls.Documents;
using Avalonia.Input;
using Avalonia.Controls.Shapes;
using Path = Avalonia.Controls.Shapes.Path;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media.Immutable;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Panels
{
    public partial class SourceEditsPanel : EditsPanelBase<SourceEditRowViewModel>
    {
        /// <summary>
        /// Lookup starts at this panel, so a key resolves from its own resources, its ancestors' or
        /// the application's; call sites cast the result to IValueConverter, so those keys must
        /// hold converters.
        /// </summary>
        private object FindStaticResource(string key) => this.FindResource(key);

        /// <summary>
        /// Points at the Foreground of the nearest DataGridCell ancestor, so icon fills follow the
        /// cell's text colour as it changes with the row's state; each call returns a new Binding
        /// for a single target.
        /// </summary>
        private static Binding CellForegroundBinding() =>
            new Binding("Foreground")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(DataGridCell) }
            };

        /// <summary>
        /// nameScope is where the share icon registers its name, so the ElementName binding on the
        /// share panel can find it.
        /// </summary>
        private Control BuildSourceNameCell(INameScope nameScope)
        {
            var cell = new DockPanel();

            // Column 0 (3 px) holds the message bar, column 1 is a 3 px gap, and column 2 (7 px)
            // holds the unseen dot; the -10 left margin pulls the strip 10 px left of the cell's
            // edge.
            var messageMarker = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("3,3,7"),
                Margin = new Thickness(-10, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Stretch
            };
            DockPanel.SetDock(messageMarker, Dock.Left);
            // DockPanel fills its last child by default, so the order of the Add calls matters:
            // left strip, then right strip, then the name grid, which takes the remaining width.
            cell.Children.Add(messageMarker);

            var messageBar = new Rectangle { Width = 3, VerticalAlignment = VerticalAlignment.Stretch };
            // Colour and tooltip both come from Source.Message through different converters, while
            // visibility follows Source.HasMessage alone.
            messageBar.Bind(Shape.FillProperty, new Binding("Source.Message")
            {
                Converter = (IValueConverter)FindStaticResource("MessageToBrushConverter")
            });
            messageBar.Bind(Visual.IsVisibleProperty, new Binding("Source.HasMessage"));
            messageBar.Bind(ToolTip.TipProperty, new Binding("Source.Message")
            {
                Converter = (IValueConverter)FindStaticResource("MessageToTooltipConverter")
            });
            messageMarker.Children.Add(messageBar);

            var unseenMarker = new Ellipse { Width = 7, Height = 7, VerticalAlignment = VerticalAlignment.Center };
            unseenMarker.Classes.Add("JumpInWhenVisible");
            Grid.SetColumn(unseenMarker, 2);
            unseenMarker.SetValue(Shape.FillProperty, FindStaticResource("H6"));
            unseenMarker.Bind(Visual.IsVisibleProperty, new Binding("IsUnseen"));
            ToolTip.SetTip(unseenMarker, "Unseen");
            messageMarker.Children.Add(unseenMarker);

            var statusPanel = new StackPanel
            {
                Margin = new Thickness(2, 0, 2, 0),
                Orientation = Orientation.Horizontal,
                Spacing = 8
            };
            DockPanel.SetDock(statusPanel, Dock.Right);
            cell.Children.Add(statusPanel);

            // The brush has alpha 0, so it draws nothing but makes the whole panel area
            // hit-testable; this lets the tooltip show over its gaps, which a null background
            // would not.
            var publishedPanel = new Panel { Background = new ImmutableSolidColorBrush(Color.FromUInt32(0x00FFFFFF)) };
            publishedPanel.Classes.Add("JumpInWhenVisible");
            publishedPanel.Bind(Visual.IsVisibleProperty, new Binding("IsPublished"));
            ToolTip.SetTip(publishedPanel, "Published");
            statusPanel.Children.Add(publishedPanel);

            // A Panel stacks its children in the same space, so the check mark added next is drawn
            // on top of this circle.
            var publishedCircle = new Ellipse { Width = 16, Height = 16 };
            publishedCircle.SetValue(Shape.FillProperty, FindStaticResource("OkColor"));
            publishedPanel.Children.Add(publishedCircle);

            var publishedCheckMark = new Path
            {
                Width = 9,
                Height = 9,
                Margin = new Thickness(0, 3, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            publishedCheckMark.SetValue(Path.DataProperty, FindStaticResource("PublishedCheckMarkGlyph"));
            // Opaque fixed brush; unlike the share and source icons, it does not follow the cell
            // foreground.
            publishedCheckMark.Fill = new ImmutableSolidColorBrush(Color.FromUInt32(0xFF212529));
            publishedCheckMark.Stretch = Stretch.Uniform;
            publishedPanel.Children.Add(publishedCheckMark);

            var sharePanel = new Panel { Background = new ImmutableSolidColorBrush(Color.FromUInt32(0x00FFFFFF)) };
            sharePanel.Classes.Add("JumpInWhenVisible");
            // Visibility comes from the icon's geometry rather than from ShareStatus directly, so
            // the panel shows only when the converter maps the status to a non-null resource.
            sharePanel.Bind(Visual.IsVisibleProperty, new Binding
            {
                ElementName = "ShareIcon",
                Path = "Data",
                Converter = (IValueConverter)FindStaticResource("ValueNotNullToBoolConverter")
            });
            // The same converter serves both the tooltip and the icon, with the ConverterParameter
            // ("Tooltip" or "Resource") choosing which piece of share info it returns.
            sharePanel.Bind(ToolTip.TipProperty, new Binding("ShareStatus")
            {
                Converter = (IValueConverter)FindStaticResource("ShareStatusToShareStatusInfoConverter"),
                ConverterParameter = "Tooltip"
            });
            statusPanel.Children.Add(sharePanel);

            var shareIcon = new Path { Name = "ShareIcon" };
            // A scope holds one element per name, so the ElementName lookup above finds this icon
            // only when the scope passed in belongs to this cell.
            nameScope.Register("ShareIcon", shareIcon);
            shareIcon.Width = 16;
            shareIcon.Height = 16;
            shareIcon.HorizontalAlignment = HorizontalAlignment.Center;
            shareIcon.VerticalAlignment = VerticalAlignment.Center;
            shareIcon.Bind(Path.DataProperty, new Binding("ShareStatus")
            {
                Converter = (IValueConverter)FindStaticResource("ShareStatusToShareStatusInfoConverter"),
                ConverterParameter = "Resource"
            });
            shareIcon.Bind(Shape.FillProperty, CellForegroundBinding());
            shareIcon.Stretch = Stretch.Uniform;
            sharePanel.Children.Add(shareIcon);

            // Fixed opaque red dot, right-aligned, shown while IsLive is true.
            var liveMarker = new Ellipse
            {
                Width = 10,
                Height = 10,
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center,
                Fill = new ImmutableSolidColorBrush(Color.FromUInt32(0xFFFF0000))
            };
            liveMarker.Classes.Add("JumpInWhenVisible");
            liveMarker.Bind(Visual.IsVisibleProperty, new Binding("IsLive"));
            ToolTip.SetTip(liveMarker, "Live");
            statusPanel.Children.Add(liveMarker);

            // Visible only while EditLevelSyncProgress is non-null (a sync job of the edit runs); a null value hides both the bar and
            // the cancel button.
            var downloadGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("Auto,Auto"),
                Height = 25
            };
            downloadGrid.Bind(Visual.IsVisibleProperty, new Binding("EditLevelSyncProgress")
            {
                Converter = (IValueConverter)FindStaticResource("ValueNotNullToBoolConverter")
            });
            statusPanel.Children.Add(downloadGrid);

            // MinWidth (32) outranks Width (25) in layout, so the bar is at least 32 px wide, with
            // room for the progress text.
            var downloadProgress = new ProgressBar
            {
                Width = 25,
                MinWidth = 32,
                BorderThickness = new Thickness(1),
                Maximum = 100,
                Minimum = 0,
                ShowProgressText = true
            };
            Grid.SetColumn(downloadProgress, 0);
            ToolTip.SetTip(downloadProgress, "Downloading...");
            // EditLevelSyncProgress is a nullable int on the 0..100 scale set by Minimum and Maximum;
            // the converter turns it into the double that ProgressBar.Value takes.
            downloadProgress.Bind(ProgressBar.ValueProperty, new Binding("EditLevelSyncProgress")
            {
                Converter = (IValueConverter)FindStaticResource("NullableIntToDoubleConverter")
            });
            downloadGrid.Children.Add(downloadProgress);

            var cancelDownloadButton = new ImageButton();
            cancelDownloadButton.Classes.Add("StopLiveCapture");
            Grid.SetColumn(cancelDownloadButton, 1);
            // The command comes from the row's data context, so pressing the button cancels only
            // this edit's sync.
            cancelDownloadButton.Bind(Button.CommandProperty, new Binding("CancelSyncEditCommand"));
            cancelDownloadButton.SetValue(ImageButton.DataProperty, FindStaticResource("CancelSmall"));
            cancelDownloadButton.ImageHeight = 16;
            cancelDownloadButton.ImageWidth = 16;
            ToolTip.SetTip(cancelDownloadButton, "Cancel Download");
            downloadGrid.Children.Add(cancelDownloadButton);

            var nameGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("Auto,Auto,*"),
                Margin = new Thickness(3, 0, 2, 0)
            };
            DockPanel.SetDock(nameGrid, Dock.Left);
            cell.Children.Add(nameGrid);

            // NaN height means auto; with a fixed width of 16 and Uniform stretch, the geometry is
            // scaled to fit 16 px wide while keeping its aspect ratio.
            var sourceIcon = new Path
            {
                Width = 16,
                Height = double.NaN,
                Margin = new Thickness(0, 0, 6, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetColumn(sourceIcon, 0);
            // Icon holds a resource key, which the converter resolves into the geometry; when Icon
            // is null the path is hidden, so the Auto column 0 collapses.
            sourceIcon.Bind(Path.DataProperty, new Binding("Icon")
            {
                Converter = (IValueConverter)FindStaticResource("StringToDynamicResourceConverter")
            });
            sourceIcon.Bind(Shape.FillProperty, CellForegroundBinding());
            // Clicks pass through the icon to the cell underneath.
            sourceIcon.IsHitTestVisible = false;
            sourceIcon.Bind(Visual.IsVisibleProperty, new Binding("Icon")
            {
                Converter = (IValueConverter)FindStaticResource("ValueNotNullToBoolConverter")
            });
            sourceIcon.Stretch = Stretch.Uniform;
            nameGrid.Children.Add(sourceIcon);

            // The asterisk shows while IsModified is true, and the name beside it switches style
            // through BoolToFontStyleConverter from the same flag.
            var modifiedMarker = new TextBlock { FontStyle = FontStyle.Italic };
            Grid.SetColumn(modifiedMarker, 1);
            modifiedMarker.Bind(Visual.IsVisibleProperty, new Binding("IsModified"));
            modifiedMarker.Text = "*";
            nameGrid.Children.Add(modifiedMarker);

            var nameText = new TextBlock();
            Grid.SetColumn(nameText, 2);
            nameText.Bind(TextBlock.FontStyleProperty, new Binding("IsModified")
            {
                Mode = BindingMode.OneWay,
                Converter = (IValueConverter)FindStaticResource("BoolToFontStyleConverter")
            });
            // Column 2 is star-sized, so the name gets whatever width the icon and the asterisk
            // leave.
            nameText.Bind(TextBlock.TextProperty, new Binding("Name"));
            nameGrid.Children.Add(nameText);

            // The tree is returned unattached, so resource lookups made during the build went
            // through this panel rather than through the cell's eventual parent.
            return cell;
        }
    }
}
