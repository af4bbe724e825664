/*
 * Builds, in code, the Avalonia controls for choosing tag hierarchies: a two-column view with a
 * list of hierarchies on the left and the selected hierarchy's tags on the right, plus
 * per-hierarchy checkbox rows, item templates and tooltip text. Every binding is a path resolved
 * against the DataContext each control inherits, so the shown controls carry no state of their
 * own. Brushes, converters and templates are fetched by resource key with FindResource and cast
 * with as, so a missing key leaves null.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Reactive;
using Avalonia.Xaml.Interactivity;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Editor.ViewModel.Messages;
using Pelberia.Themes.Avalonia.Behaviors;
using TagHierarchyViewModel = Pelberia.Client.Controls.Tagging.ViewModels.TagHierarchyViewModel;

namespace Pelberia.Editor.View.Dialogs;

public partial class SelectionDialog:DialogBase
{
    /// <summary>
    /// One row per hierarchy: a caption, a checkbox bound two-way to IsSelected, and a list of tags
    /// indented 30 units. It expects a data item exposing Model, Name, IsSelected, Tags and
    /// HierarchyCheckboxDisplayName.
    /// </summary>
    private Control BuildHierarchySelectionPanel()
    {
        var panel = new StackPanel();
        panel.Bind(Visual.IsVisibleProperty, new Binding("Model.IsVisible"));

        var displayNameText = new TextBlock { Margin = new Thickness(0, 5, 0, 5) };
        panel.Children.Add(displayNameText);
        displayNameText.Classes.Add("UnselectableTagText");
        // These two class bindings are opposites: when Model.CanUserSelect is true the caption
        // gets "NotVisible", and when it is false it gets "Visible". Styles matching those classes
        // decide how it looks.
        displayNameText.BindClass("NotVisible", new Binding("Model.CanUserSelect"), null);
        displayNameText.BindClass("Visible", new Binding("!Model.CanUserSelect"), null);
        displayNameText.Bind(TextBlock.TextProperty, new Binding("HierarchyCheckboxDisplayName") { Mode = BindingMode.OneWay });

        var hierarchyCheckBox = new CheckBox { Margin = new Thickness(0, 3, 0, 3) };
        panel.Children.Add(hierarchyCheckBox);
        hierarchyCheckBox.Bind(ContentControl.ContentProperty, new Binding("Name"));
        hierarchyCheckBox.Bind(ToggleButton.IsCheckedProperty, new Binding("IsSelected") { Mode = BindingMode.TwoWay });
        hierarchyCheckBox.BindClass("Unselectable", new Binding("!Model.CanUserSelect"), null);

        var tagsItems = new ItemsControl { Margin = new Thickness(30, 0, 0, 0) };
        panel.Children.Add(tagsItems);
        // Tags.Count goes through the converter found by key, with parameter "0", and the bool it
        // returns sets whether the tag list is visible.
        tagsItems.Bind(Visual.IsVisibleProperty, new Binding("Tags.Count")
        {
            Converter = this.FindResource("ValueGreaterThanParameterToBoolConverter") as IValueConverter,
            ConverterParameter = "0"
        });
        tagsItems.ItemTemplate = this.FindResource("TagDefinitionItemTemplate") as IDataTemplate;
        tagsItems.Bind(ItemsControl.ItemsSourceProperty, new Binding("Tags"));

        return panel;
    }

    private IDataTemplate CreateHierarchyGroupTemplate()
    {
        // Both lambda parameters are ignored, so the border built for each item gets its data only
        // through DataContext inheritance and binds Tags from that hierarchy.
        return new FuncDataTemplate<TagHierarchyViewModel>((_, _) => BuildHierarchyTagsBorder());
    }

    private Control BuildHierarchyTagsBorder()
    {
        var border = new Border
        {
            Margin = new Thickness(0),
            HorizontalAlignment = HorizontalAlignment.Stretch,
            Background = this.FindResource("P10") as IBrush,
            BorderBrush = this.FindResource("P6") as IBrush,
            BorderThickness = new Thickness(0, 1, 1, 1)
        };

        var scrollViewer = new ScrollViewer();
        border.Child = scrollViewer;
        Interaction.GetBehaviors(scrollViewer).Add(new HideScrollBarForMinimalRequirementsScrollViewerBehavior());

        var tagsItems = new ItemsControl
        {
            Margin = new Thickness(10, 10, 10, 10),
            ClipToBounds = true
        };
        scrollViewer.Content = tagsItems;
        tagsItems.ItemTemplate = this.FindResource("TagDefinitionItemTemplate") as IDataTemplate;
        tagsItems.Bind(ItemsControl.ItemsSourceProperty, new Binding("Tags"));

        return border;
    }

    private IDataTemplate CreateHierarchyNameTemplate()
    {
        return new FuncDataTemplate<TagHierarchyViewModel>((_, _) =>
        {
            var nameText = new TextBlock();
            nameText.Bind(TextBlock.TextProperty, new Binding("Name"));
            return nameText;
        });
    }

    private Control BuildToolTipContent()
    {
        var grid = new Grid();
        var contentText = new TextBlock();
        grid.Children.Add(contentText);
        // FindAncestor walks up to the nearest ToolTip and shows its Content, so the text fills in
        // only once this grid is hosted inside a ToolTip.
        contentText.Bind(TextBlock.TextProperty, new Binding("Content")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(ToolTip) }
        });
        return grid;
    }

    private Control BuildHierarchiesView()
    {
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*"),
            Margin = new Thickness(0, 15, 0, 0)
        };

        var hierarchiesListBox = new ListBox { Name = "HierarchiesListBox" };
        grid.Children.Add(hierarchiesListBox);
        hierarchiesListBox.Classes.Add("ListBoxGridStyle");
        hierarchiesListBox.Bind(ItemsControl.ItemsSourceProperty, new Binding("AvailableTagHierarchies"));
        // The selection is two-way, so picking a row writes SelectedHierarchy, and a change to
        // SelectedHierarchy moves the list's highlight.
        hierarchiesListBox.Bind(SelectingItemsControl.SelectedItemProperty, new Binding("SelectedHierarchy") { Mode = BindingMode.TwoWay });
        // Each list item is built fresh and shows the name of the hierarchy it is given.
        hierarchiesListBox.ItemTemplate = CreateHierarchyNameTemplate();

        var selectedHierarchyContent = new ContentControl();
        grid.Children.Add(selectedHierarchyContent);
        Grid.SetColumn(selectedHierarchyContent, 1);
        // The right column binds straight to the list box's SelectedItem rather than to a view
        // model property. When nothing is selected its content is null and it stays empty.
        selectedHierarchyContent.Bind(ContentControl.ContentProperty, new Binding("SelectedItem") { Source = hierarchiesListBox });
        selectedHierarchyContent.ContentTemplate = this.FindResource("HierarchyGroupItemTemplate") as IDataTemplate;

        return grid;
    }
}
