/*
 * Builds in code the visual tree for a cell that shows an asset's location, picking what to
 * display through bindings on the cell's data context. While IsIdle is true, the location is shown
 * either as a spinner with the path while it is being checked, or as the checked path, next to an
 * error icon when Location.HasError is set. While IsIdle is false, the current operation is shown
 * instead. The BooleanAnd, StatusToolTip and GetResource helpers build the shared bindings and
 * look up converters, templates and values through this control's resources.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Themes.Avalonia.Behaviors;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Panels;

public partial class VideoAssetsPanel : PanelBase<VideoAssetsPanelViewModel, AssetViewModel>
{
    private Control BuildLocationCell()
    {
        // The name scope is captured so the command binding below can resolve the "#Root" element
        // name even though this cell is built in code.
        var nameScope = global::Avalonia.Controls.NameScope.GetNameScope(this);

        // Both the location grid and the operations control sit in this single star column and
        // overlap. Their visibility bindings keep them apart: the location parts need IsIdle,
        // while the operations need !IsIdle.
        var root = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions { new ColumnDefinition(GridLength.Star) },
            Margin = new Thickness(0)
        };

        var locationGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        root.Children.Add(locationGrid);

        // Location shown once it is no longer being checked
        var locationPanel = new Panel();
        locationGrid.Children.Add(locationPanel);
        // Visible only while not checking and idle. It shares column 0 with the checking panel,
        // whose condition is the opposite while idle.
        locationPanel.Bind(Visual.IsVisibleProperty, BooleanAnd("!Location.IsChecking", "IsIdle"));

        var openFolderButton = new Button
        {
            Width = double.NaN,
            Margin = GetResource<Thickness>("DataGridTextColumnCellTextBlockMargin"),
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Center
        };
        openFolderButton.Classes.Add("ForHyperLink");
        // The command comes from the panel's own DataContext, reached through the Root element,
        // rather than from the row's data context.
        openFolderButton.Bind(Button.CommandProperty, new Binding("#Root.DataContext.OpenAssetOriginalLocationFolderCommand")
        {
            NameScope = new WeakReference<INameScope?>(nameScope)
        });
        // A path-less binding passes the cell's whole data context as the command parameter.
        openFolderButton.Bind(Button.CommandParameterProperty, new Binding());
        // Location.Exists decides between this clickable link and the plain text below, whose
        // binding is negated, so only one of them shows.
        openFolderButton.Bind(Visual.IsVisibleProperty, new Binding("Location.Exists"));
        locationPanel.Children.Add(openFolderButton);

        var locationLink = new TextBlock();
        locationLink.Classes.Add("HyperLink");
        locationLink.Bind(TextBlock.TextProperty, new Binding("Location.Path"));
        openFolderButton.Content = locationLink;

        var locationText = new TextBlock
        {
            Margin = GetResource<Thickness>("DataGridTextColumnCellTextBlockMargin"),
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Center
        };
        locationText.Bind(Visual.IsVisibleProperty, new Binding("!Location.Exists"));
        locationText.Bind(TextBlock.TextProperty, new Binding("Location.Path"));
        locationPanel.Children.Add(locationText);

        // Error indicator
        var errorPanel = new Panel
        {
            Margin = new Thickness(0, 0, 5, 0),
            Background = new ImmutableSolidColorBrush(0x00FFFFFFu)
        };
        Grid.SetColumn(errorPanel, 1);
        errorPanel.Bind(ToolTip.TipProperty, StatusToolTip());
        // The error icon sits in the Auto column, so it can appear beside the location path when
        // both conditions hold.
        errorPanel.Bind(Visual.IsVisibleProperty, BooleanAnd("Location.HasError", "IsIdle"));
        locationGrid.Children.Add(errorPanel);

        // The ErrorColor resource may be a brush or a bare color. A color is wrapped in a brush,
        // and anything else leaves the icon without a fill.
        var errorIcon = new global::Avalonia.Controls.Shapes.Path
        {
            Width = 16,
            Height = 16,
            Data = GetResource<Geometry>("ErrorIndicator"),
            Fill = this.FindResource("ErrorColor") switch
            {
                IBrush brush => brush,
                Color color => new ImmutableSolidColorBrush(color),
                _ => null
            }
        };
        errorPanel.Children.Add(errorIcon);

        // Shown while the location is being checked
        var checkingPanel = new StackPanel
        {
            Orientation = Orientation.Horizontal
        };
        Grid.SetColumn(checkingPanel, 0);
        checkingPanel.Bind(ToolTip.TipProperty, StatusToolTip());
        checkingPanel.Bind(Visual.IsVisibleProperty, BooleanAnd("Location.IsChecking", "IsIdle"));
        locationGrid.Children.Add(checkingPanel);

        var spinner = new SpinningControl
        {
            Width = 12,
            Height = 12
        };
        Grid.SetColumn(spinner, 0);
        checkingPanel.Children.Add(spinner);

        var checkingText = new TextBlock
        {
            Padding = new Thickness(2, 0, 2, 0)
        };
        Grid.SetColumn(checkingText, 1);
        TextBlockFadeOutTrimmingBehavior.SetIsFadeOutTrimming(checkingText, true);
        checkingText.Bind(TextBlock.TextProperty, new Binding("Location.Path"));
        checkingPanel.Children.Add(checkingText);

        // Running operations
        var operations = new ContentControl
        {
            ContentTemplate = GetResource<IDataTemplate>("OperationsTemplate")
        };
        // The OperationsTemplate resource renders whatever CurrentOperation holds.
        operations.Bind(ContentControl.ContentProperty, new Binding("CurrentOperation"));
        operations.Bind(Visual.IsVisibleProperty, new Binding("!IsIdle"));
        root.Children.Add(operations);

        return root;
    }

    /// <summary>
    /// Both paths are read from the cell's data context, and their values are combined by the
    /// converter stored under the BooleanAndConverter key. A leading "!" in a path negates that
    /// value.
    /// </summary>
    private MultiBinding BooleanAnd(string firstPath, string secondPath) => new MultiBinding
    {
        Converter = GetResource<IMultiValueConverter>("BooleanAndConverter"),
        Bindings = { new Binding(firstPath), new Binding(secondPath) }
    };

    /// <summary>
    /// Returns a new binding on each call. It is used for both the error and checking tooltips,
    /// with Location.Status turned into text by the resource converter.
    /// </summary>
    private Binding StatusToolTip() => new Binding("Location.Status")
    {
        Converter = GetResource<IValueConverter>("LocationStatusToStringConverter")
    };

    /// <summary>
    /// A missing key, or a resource of another type, yields default(T). For example, a missing
    /// Thickness becomes a zero margin, and a missing converter or template becomes null.
    /// </summary>
    private T GetResource<T>(string key) => this.FindResource(key) is T value ? value : default!;
}
