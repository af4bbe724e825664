/*
 * Builds the name cell of a customer edit row in code rather than markup. The result is a
 * DockPanel with three regions: a status strip docked left (message bar and unseen dot), a share
 * icon and download progress with a cancel button docked right, and the item icon, function key
 * marker, modified asterisk and title filling the middle. Bindings without a Source resolve
 * against whatever DataContext the root inherits, so the row data is supplied by where the tree is
 * placed. Converters are looked up by resource key through Converter, and icon fills follow the
 * enclosing DataGridCell's Foreground through CellForeground.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Path = Avalonia.Controls.Shapes.Path;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Pelberia.Editor.ViewModel.Panels;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Avalonia.Media;
using ReactiveUI;
using Pelberia.Asset.ExternalAssetService.Models;
using Pelberia.Client.Reporting;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Services;
using Pelberia.Editor.Model;
using Pelberia.Editor.Services;
using Pelberia.Editor.ViewModel;
using LanvaLix;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Panels
{
    public partial class CustomerEditsPanel : EditsPanelBase<CustomerEditRowViewModel>
    {
        /// <summary>
        /// Each call creates a new set of controls and bindings with nothing cached, so every
        /// returned root is independent and can be handed to a separate cell.
        /// </summary>
        internal Control BuildEditNameCell()
        {
            var nameScope = new NameScope();
            var root = new DockPanel();
            // Setting the scope on the root lets the Register calls below resolve "ShareIcon" and
            // "FunctionKeyTextBlock" by name within this tree.
            NameScope.SetNameScope(root, nameScope);

            // Status bar and unseen indicator on the left edge
            var statusGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("3,3,7"),
                Margin = new Thickness(-10, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Stretch
            };
            // The columns are 3, 3 and 7 pixels wide. The bar stays in the default column 0,
            // column 1 stays empty as a gap, and the dot's 7-pixel width fills column 2. The
            // negative left margin shifts the strip 10 pixels past the panel's left edge.
            DockPanel.SetDock(statusGrid, Dock.Left);
            root.Children.Add(statusGrid);

            var messageBar = new Rectangle
            {
                Width = 3,
                VerticalAlignment = VerticalAlignment.Stretch
            };
            // Fill and tooltip both come from the row's MessageStats; the bar shows only while
            // the stats give it a fill (a message in one of the edit's threads).
            messageBar.Bind(Shape.FillProperty, new Binding("MessageStats") { Converter = Converter("MessageToBrushConverter") });
            // Because this binding's source is the rectangle itself, visibility follows the
            // converter's output rather than MessageStats directly.
            messageBar.Bind(Visual.IsVisibleProperty, new Binding(nameof(Shape.Fill)) { Source = messageBar, Converter = Converter("ValueNotNullToBoolConverter") });
            messageBar.Bind(ToolTip.TipProperty, new Binding("MessageStats") { Converter = Converter("MessageToTooltipConverter") });
            statusGrid.Children.Add(messageBar);

            var unseenDot = new Ellipse
            {
                Width = 7,
                Height = 7,
                VerticalAlignment = VerticalAlignment.Center
            };
            unseenDot.Classes.Add("JumpInWhenVisible");
            Grid.SetColumn(unseenDot, 2);
            // The brush is looked up once at build time and stored with SetValue, so it is a fixed
            // value rather than a live resource reference.
            unseenDot.SetValue(Shape.FillProperty, this.FindResource("H6"));
            unseenDot.Bind(Visual.IsVisibleProperty, new Binding("IsMarkedAsUnseen"));
            ToolTip.SetTip(unseenDot, "Unseen");
            statusGrid.Children.Add(unseenDot);

            // Share state and download progress on the right
            var rightPanel = new StackPanel
            {
                Margin = new Thickness(2, 0, 2, 0),
                Orientation = Orientation.Horizontal,
                Spacing = 8
            };
            DockPanel.SetDock(rightPanel, Dock.Right);
            root.Children.Add(rightPanel);

            var sharePanel = new Panel
            {
                Background = Brushes.Transparent
            };
            sharePanel.Classes.Add("JumpInWhenVisible");
            rightPanel.Children.Add(sharePanel);

            var shareIcon = new Path
            {
                Name = "ShareIcon",
                Width = 16,
                Height = 16,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Stretch = Stretch.Uniform
            };
            // Giving the path a Name in code does not put it in a scope, so it is registered
            // explicitly.
            nameScope.Register("ShareIcon", shareIcon);
            // The same converter serves two roles: the parameter "Resource" returns geometry here,
            // and "Tooltip" returns the tooltip text bound on the share panel below.
            shareIcon.Bind(Path.DataProperty, new Binding("ShareStatus")
            {
                Converter = Converter("ShareStatusToShareStatusInfoConverter"),
                ConverterParameter = "Resource"
            });
            shareIcon.Bind(Shape.FillProperty, CellForeground());

            // The panel's visibility follows the icon's converted Data. A share status that yields
            // no geometry hides the icon and its tooltip together.
            sharePanel.Bind(Visual.IsVisibleProperty, new Binding("Data")
            {
                Source = shareIcon,
                Converter = Converter("ValueNotNullToBoolConverter")
            });
            sharePanel.Bind(ToolTip.TipProperty, new Binding("ShareStatus")
            {
                Converter = Converter("ShareStatusToShareStatusInfoConverter"),
                ConverterParameter = "Tooltip"
            });
            sharePanel.Children.Add(shareIcon);

            var downloadGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("Auto,Auto"),
                Height = 25
            };
            // Only a null EditLevelSyncProgress (no sync job of the edit) hides the progress bar and cancel button. A value of 0
            // still shows them, so a download that has started at 0% stays visible.
            downloadGrid.Bind(Visual.IsVisibleProperty, new Binding("EditLevelSyncProgress") { Converter = Converter("ValueNotNullToBoolConverter") });
            rightPanel.Children.Add(downloadGrid);

            // In layout MinWidth outweighs Width, so the bar is given at least 32 pixels. With a
            // range of 0 to 100, a progress of 42 shows as 42%.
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
            // The nullable int is converted to the double that RangeBase.Value needs.
            downloadProgress.Bind(RangeBase.ValueProperty, new Binding("EditLevelSyncProgress") { Converter = Converter("NullableIntToDoubleConverter") });
            downloadGrid.Children.Add(downloadProgress);

            var cancelDownloadButton = new ImageButton
            {
                ImageHeight = 16,
                ImageWidth = 16
            };
            cancelDownloadButton.Classes.Add("StopLiveCapture");
            Grid.SetColumn(cancelDownloadButton, 1);
            // The command comes from the row, so the button's enabled state follows that command's
            // CanExecute.
            cancelDownloadButton.Bind(Button.CommandProperty, new Binding("CancelSyncEditCommand"));
            cancelDownloadButton.SetValue(ImageButton.DataProperty, this.FindResource("CancelSmall"));
            ToolTip.SetTip(cancelDownloadButton, "Cancel Download");
            downloadGrid.Children.Add(cancelDownloadButton);

            // Icon, function key, modified marker and name
            var nameGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("Auto,Auto,Auto,*"),
                Margin = new Thickness(3, 0, 2, 0)
            };
            // Adding this grid last and without a Dock makes it the DockPanel's fill child, so it
            // takes whatever width remains after the left and right regions. Reordering these Add
            // calls would change which child fills.
            root.Children.Add(nameGrid);

            var itemIcon = new Path
            {
                Width = 16,
                Margin = new Thickness(0, 0, 6, 0),
                VerticalAlignment = VerticalAlignment.Center,
                IsHitTestVisible = false,
                Stretch = Stretch.Uniform
            };
            Grid.SetColumn(itemIcon, 0);
            // IconResourceName is a resource key string. The converter resolves it to geometry, and a null
            // one also hides the path through the next-but-one binding.
            itemIcon.Bind(Path.DataProperty, new Binding("IconResourceName") { Converter = Converter("StringToDynamicResourceConverter") });
            itemIcon.Bind(Shape.FillProperty, CellForeground());
            itemIcon.Bind(Visual.IsVisibleProperty, new Binding("IconResourceName") { Converter = Converter("ValueNotNullToBoolConverter") });
            nameGrid.Children.Add(itemIcon);

            // The border and the text share this grid's single cell, so the border is drawn behind
            // the text as its frame.
            var functionKeyGrid = new Grid();
            Grid.SetColumn(functionKeyGrid, 1);
            nameGrid.Children.Add(functionKeyGrid);

            var functionKeyBorder = new Border
            {
                Margin = new Thickness(0, 0, 5, 0)
            };
            functionKeyBorder.Classes.Add("MarkerBorder");
            // The border and the text are both bound to HasFunctionKey, so they appear and hide
            // together.
            functionKeyBorder.Bind(Visual.IsVisibleProperty, new Binding("HasFunctionKey"));
            functionKeyGrid.Children.Add(functionKeyBorder);

            var functionKeyText = new TextBlock
            {
                Name = "FunctionKeyTextBlock",
                Margin = new Thickness(5, 6, 10, 5)
            };
            // Registered for lookup by name, in the same way as the share icon.
            nameScope.Register("FunctionKeyTextBlock", functionKeyText);
            functionKeyText.Classes.Add("Marker");
            functionKeyText.Bind(Visual.IsVisibleProperty, new Binding("HasFunctionKey"));
            functionKeyText.Bind(TextBlock.TextProperty, new Binding("FunctionKey") { Mode = BindingMode.OneWay });
            functionKeyGrid.Children.Add(functionKeyText);

            var modifiedMarker = new TextBlock
            {
                Margin = new Thickness(0, 0, 5, 0),
                FontStyle = FontStyle.Italic,
                Text = "*"
            };
            Grid.SetColumn(modifiedMarker, 2);
            // The asterisk is only a visibility toggle; its text is fixed.
            modifiedMarker.Bind(Visual.IsVisibleProperty, new Binding("MarkAsTransient"));
            nameGrid.Children.Add(modifiedMarker);

            var nameText = new TextBlock();
            Grid.SetColumn(nameText, 3);
            // MarkAsTransient drives both the asterisk and the name's font style, so the two stay in
            // step.
            nameText.Bind(TextBlock.FontStyleProperty, new Binding("MarkAsTransient")
            {
                Mode = BindingMode.OneWay,
                Converter = Converter("BoolToFontStyleConverter")
            });
            // The title sits in the star column, so it gets whatever width the icon, marker and
            // asterisk leave.
            nameText.Bind(TextBlock.TextProperty, new Binding("Title"));
            nameGrid.Children.Add(nameText);

            return root;
        }

        /// <summary>
        /// The lookup starts at this panel and runs when the binding is built. The "as" cast yields
        /// null for a missing resource or one of another type, which leaves that binding without a
        /// converter.
        /// </summary>
        private IValueConverter Converter(string key) => this.FindResource(key) as IValueConverter;

        /// <summary>
        /// Each call returns a new Binding that resolves against the nearest DataGridCell ancestor
        /// of its target. It has no value until the cell tree is attached, and it then tracks the
        /// cell's Foreground.
        /// </summary>
        private static Binding CellForeground() => new Binding("Foreground")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(DataGridCell) }
        };
    }
}
