/*
 * Builds, in code, the controls for two item templates of this dialog: a row for a selected tag
 * definition and an entry for a tag category. Each row binds to its own item as DataContext. The
 * row also reaches the enclosing ListBox's DataContext through `$parent[ListBox]` for `Tab` and
 * `RemoveFromResultCommand`, so it only works when hosted inside such a ListBox. Converters,
 * geometry and brushes are looked up with FindResource, and the `as` casts give null when a key
 * does not resolve to the expected type.
 */
using System;
using System.ComponentModel.Design;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Path = Avalonia.Controls.Shapes.Path;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.Xaml.Interactivity;
using Microsoft.Extensions.DependencyInjection;
using ReactiveUI;
using Pelberia.Client.Controls.Avalonia.Converters;
using Pelberia.Client.Controls.Tagging.Avalonia.Controls;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Themes.Avalonia.Behaviors;

namespace Pelberia.Editor.View.Dialogs;

public partial class SelectTagDefinitionsDialog : DialogBase
{
    private Control BuildSelectedTagDefinitionItem()
    {
        // The star column lets the name take whatever width the sub-tag box and remove button
        // leave over, which is why the name text is trimmed with an ellipsis.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto,Auto")
        };
        grid.Classes.Add("GridItemHolderStyle");

        var nameText = new TextBlock();
        // Left margin is derived from the item's `Model.Level` through a converter resource.
        nameText.Bind(Layoutable.MarginProperty, new Binding("Model.Level")
        {
            Converter = this.FindResource("SelectionDialogTagDefinitionMarginByLevelConverter") as IValueConverter
        });
        nameText.TextTrimming = TextTrimming.CharacterEllipsis;
        // The display text is recomputed whenever any of three inputs changes: the item itself,
        // the ListBox DataContext's `Tab`, and the item's `EditableSubTag`. Text typed into the
        // sub-tag box therefore feeds straight back into this name.
        nameText.Bind(TextBlock.TextProperty, new MultiBinding
        {
            Converter = this.FindResource("SelectionDialogItemDisplayNameConverter") as IMultiValueConverter,
            Bindings =
            {
                new Binding(),
                new Binding("$parent[ListBox].DataContext.Tab"),
                new Binding("EditableSubTag")
            }
        });
        nameText.Bind(TextBlock.FontStyleProperty, new MultiBinding
        {
            Converter = this.FindResource("SelectionDialogItemFontStyleConverter") as IMultiValueConverter,
            Bindings =
            {
                new Binding(),
                new Binding("$parent[ListBox].DataContext.Tab")
            }
        });
        Interaction.GetBehaviors(nameText).Add(new TextBlockAutoToolTipWhenTrimmedBehavior());
        grid.Children.Add(nameText);

        var subTagBox = new TextBox
        {
            Width = 137,
            Margin = new Thickness(10, 0, 10, 0),
            Watermark = "Add subtag"
        };
        subTagBox.Classes.Add("TagDefinitionSubTag");
        Grid.SetColumn(subTagBox, 1);
        // TextBox.Text binds two-way by default, so edits are written back to `EditableSubTag` on
        // the item.
        subTagBox.Bind(TextBox.TextProperty, new Binding("EditableSubTag"));
        // Shown only when both inputs are true: `CanHaveEditableSubtag` is set and
        // `Category.Model.GenericItemType` is null or empty. For example, a `GenericItemType` of
        // "A" hides the box even when `CanHaveEditableSubtag` is true.
        subTagBox.Bind(Visual.IsVisibleProperty, new MultiBinding
        {
            Converter = BoolConverters.And,
            Bindings =
            {
                new Binding("CanHaveEditableSubtag"),
                new Binding("Category.Model.GenericItemType")
                {
                    Converter = StringConverters.IsNullOrEmpty
                }
            }
        });
        Interaction.GetBehaviors(subTagBox).Add(new TextBoxTrimEndOnLostFocusBehavior());
        grid.Children.Add(subTagBox);

        var removeButton = new Button
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            Content = new Viewbox
            {
                Child = new Canvas
                {
                    Width = 24,
                    Height = 24,
                    Children =
                    {
                        new Path
                        {
                            Data = this.FindResource("GenericRemove") as Geometry,
                            Fill = this.FindResource("P5") as IBrush
                        }
                    }
                }
            }
        };
        removeButton.Classes.Add("RemoveButtonStyle");
        Grid.SetColumn(removeButton, 2);
        // The command lives on the list's DataContext rather than on the row, so one command
        // serves every row.
        removeButton.Bind(Button.CommandProperty, new Binding("$parent[ListBox].DataContext.RemoveFromResultCommand"));
        // An empty binding passes the row's own DataContext, so the command receives the item to
        // remove.
        removeButton.Bind(Button.CommandParameterProperty, new Binding());
        ToolTip.SetTip(removeButton, "Remove Selection");
        grid.Children.Add(removeButton);

        return grid;
    }

    private IDataTemplate CreateTagCategoryTemplate()
    {
        // The `object` type argument makes the template match any data. Both lambda arguments are
        // ignored, and each call builds a fresh control tree.
        return new FuncDataTemplate<object>((_, _) => BuildTagCategoryItem());
    }

    private Control BuildTagCategoryItem()
    {
        var panel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 5
        };

        var iconBox = new Viewbox
        {
            Width = 16,
            Height = 16,
            Stretch = Stretch.Uniform
        };
        // Icon visibility follows `IconResourceName` through a converter resource. The same
        // property also supplies the path geometry below.
        iconBox.Bind(Visual.IsVisibleProperty, new Binding("IconResourceName")
        {
            Converter = this.FindResource("ValueNotNullToBoolConverter") as IValueConverter
        });

        // With hit testing off, pointer input passes through the icon to the item underneath.
        var icon = new Path
        {
            Fill = this.FindResource("P9T1") as IBrush,
            IsHitTestVisible = false
        };
        icon.Bind(Path.DataProperty, new Binding("IconResourceName")
        {
            Converter = this.FindResource("StringToDynamicResourceConverter") as IValueConverter
        });
        iconBox.Child = icon;
        panel.Children.Add(iconBox);

        var nameText = new TextBlock
        {
            VerticalAlignment = VerticalAlignment.Center
        };
        // Categories display their `PluralName` next to the icon.
        nameText.Bind(TextBlock.TextProperty, new Binding("PluralName"));
        panel.Children.Add(nameText);

        return panel;
    }
}
