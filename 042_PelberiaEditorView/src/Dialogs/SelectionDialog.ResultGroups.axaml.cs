/*
 * Builds in code the view for one result group of the selection dialog: a four-row grid whose
 * children bind to the group object in their DataContext. A header holds an optional icon and the
 * group name. An italic "(None)" line is bound to IsResultsEmpty. A list shows Results, where a
 * double tap or the Delete key invokes RemoveFromResultCommand. A separator's visibility is
 * computed from the dialog's group list. Each brush and converter comes from FindResource, so
 * those resources must be reachable from this dialog when the view is built.
 */
using Avalonia;
using Avalonia.Controls;
using System;
using System.Windows.Input;
using Pelberia.Client.Controls.Tagging.ViewModels;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using ReactiveUI;
using Avalonia.Input;
using Pelberia.Editor.View.Behaviors;
using System.ComponentModel;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Path = Avalonia.Controls.Shapes.Path;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Xaml.Interactivity;

namespace Pelberia.Editor.View.Dialogs;

public partial class SelectionDialog : DialogBase
{
    /// <summary>
    /// Returns a new control tree on each call. Bindings without ElementName resolve against
    /// whatever DataContext the grid inherits, so that object is expected to offer Name, Results,
    /// IsResultsEmpty, SelectedResults, IconResourceName and RemoveFromResultCommand.
    /// </summary>
    private Control BuildResultGroupView()
    {
        // Rows in order: header, empty-results text, results list (takes the remaining height),
        // separator. The header gets no Grid.SetRow call, so it stays in row 0.
        var grid = new Grid
        {
            RowDefinitions = new RowDefinitions
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)
            }
        };

        var header = new StackPanel
        {
            Margin = new Thickness(10, 10, 10, 5),
            Orientation = Orientation.Horizontal,
            Spacing = 5
        };
        grid.Children.Add(header);

        var iconBox = new Viewbox
        {
            Width = 16,
            Height = 16,
            Stretch = Stretch.Uniform
        };
        // IconResourceName drives both the box's visibility here and, through a second converter
        // below, the geometry drawn inside it.
        iconBox.Bind(Visual.IsVisibleProperty, new Binding("IconResourceName")
        {
            Converter = (IValueConverter)this.FindResource("ValueNotNullToBoolConverter")
        });
        header.Children.Add(iconBox);

        var icon = new Path
        {
            Fill = this.FindResource("P9T1") as IBrush,
            IsHitTestVisible = false
        };
        icon.Bind(Path.DataProperty, new Binding("IconResourceName")
        {
            Converter = (IValueConverter)this.FindResource("StringToDynamicResourceConverter")
        });
        iconBox.Child = icon;

        var title = new TextBlock
        {
            VerticalAlignment = VerticalAlignment.Center,
            Foreground = this.FindResource("P9T1") as IBrush
        };
        // Visibility here depends on the dialog root's Tabs.Count compared with the IntOne
        // resource, not on this group's own data.
        title.Bind(Visual.IsVisibleProperty, new Binding("DataContext.Tabs.Count")
        {
            ElementName = "DialogRoot",
            Converter = (IValueConverter)this.FindResource("NotMatchingObjectToBoolConverter"),
            ConverterParameter = this.FindResource("IntOne")
        });
        // StringFormat appends a colon, so a Name of "Tags" is shown as "Tags:".
        title.Bind(TextBlock.TextProperty, new Binding("Name") { StringFormat = "{0}:" });
        header.Children.Add(title);

        var emptyText = new TextBlock
        {
            Margin = new Thickness(10, 14, 10, 2),
            FontStyle = FontStyle.Italic,
            Foreground = new ImmutableSolidColorBrush(0xFF808080),
            Text = "(None)"
        };
        Grid.SetRow(emptyText, 1);
        emptyText.Bind(Visual.IsVisibleProperty, new Binding("IsResultsEmpty"));
        grid.Children.Add(emptyText);

        var resultsList = new ListBox
        {
            Margin = new Thickness(2),
            BorderThickness = new Thickness(0),
            SelectionMode = SelectionMode.Single
        };
        resultsList.Classes.Add("ItemsListBoxStyle");
        resultsList.Classes.Add("ListBoxGridStyle");
        resultsList.Classes.Add("NoSelection");
        Grid.SetRow(resultsList, 2);
        resultsList.Bind(ItemsControl.ItemsSourceProperty, new Binding("Results"));
        // With both scroll bars disabled, the list does not scroll on its own.
        ScrollViewer.SetHorizontalScrollBarVisibility(resultsList, ScrollBarVisibility.Disabled);
        ScrollViewer.SetVerticalScrollBarVisibility(resultsList, ScrollBarVisibility.Disabled);
        resultsList.Bind(ListBox.SelectedItemsProperty, new Binding("SelectedResults"));

        // The command parameter is the data context of the element that was tapped, not the group
        // bound to the list.
        var doubleTappedBehavior = new InvokeCommandOnElementDoubleTappedBehavior
        {
            UseSourceDataContextForCommandParameter = true
        };
        doubleTappedBehavior.Bind(InvokeCommandOnElementDoubleTappedBehavior.CommandProperty, new Binding("RemoveFromResultCommand"));
        Interaction.GetBehaviors(resultsList).Add(doubleTappedBehavior);

        // Delete raises the same removal command, so keyboard and mouse removal behave alike.
        var keyDownBehavior = new InvokeCommandOnElementKeyDownTappedBehavior
        {
            Key = Key.Delete,
            UseSourceDataContextForCommandParameter = true
        };
        keyDownBehavior.Bind(InvokeCommandOnElementKeyDownTappedBehavior.CommandProperty, new Binding("RemoveFromResultCommand"));
        Interaction.GetBehaviors(resultsList).Add(keyDownBehavior);

        // Templates are matched in order. TagDefinitionViewModel items use BuildSelectedItem, and
        // every other item falls through to the object template, which must therefore stay last.
        resultsList.DataTemplates.Add(new FuncDataTemplate<TagDefinitionViewModel>((_, _) => BuildSelectedItem()));
        resultsList.DataTemplates.Add(new FuncDataTemplate<object>((_, _) => BuildNameItem(null)));
        grid.Children.Add(resultsList);

        var separator = new Rectangle
        {
            Height = 1,
            Margin = new Thickness(10, 5, 10, 10),
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Center,
            Fill = this.FindResource("P6") as IBrush
        };
        Grid.SetRow(separator, 3);
        // The empty Binding passes this group itself, so the converter receives both the full
        // TabsResultGroups list and the current group.
        separator.Bind(Visual.IsVisibleProperty, new MultiBinding
        {
            Converter = (IMultiValueConverter)this.FindResource("LastItemToFalseConverter"),
            Bindings =
            {
                new Binding("DataContext.TabsResultGroups") { ElementName = "DialogRoot" },
                new Binding()
            }
        });
        grid.Children.Add(separator);

        return grid;
    }
}
