/*
 * Builds one row of the dialog's list in code: a label, a color swatch, and a panel of image
 * buttons in a three-column grid. The swatch binds to its row's own data, while the buttons reach
 * up the visual tree to the enclosing ListBoxItem or ListBox for their commands, item parameter
 * and visibility flags.
 */
using System;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Xaml.Interactivity;
using Pelberia.Themes.Avalonia.Behaviors;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Dialogs;

public partial class SelectionDialog : DialogBase
{
    private Control BuildSelectionItem()
    {
        // The star column gives the label the leftover width, the Auto column fits the swatch, and
        // the fixed 55 column holds the buttons.
        var root = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto,55")
        };

        var label = new TextBlock
        {
            TextTrimming = TextTrimming.CharacterEllipsis
        };
        label.Classes.Add("ItemDisplayLabelStyle");
        Interaction.GetBehaviors(label).Add(new TextBlockAutoToolTipWhenTrimmedBehavior());
        root.Children.Add(label);

        var colorSwatch = new Grid
        {
            Width = 38,
            Height = 19,
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(colorSwatch, 1);
        // The "as" cast yields null if the resource is missing or not a converter, and the binding
        // then runs without conversion.
        colorSwatch.Bind(Panel.BackgroundProperty, new Binding("Color")
        {
            Converter = this.FindResource("StringToBrushConverter") as IValueConverter
        });
        root.Children.Add(colorSwatch);

        var buttons = new StackPanel
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            Orientation = Orientation.Horizontal,
            Spacing = 5
        };
        Grid.SetColumn(buttons, 2);

        // The buttons show only while the pointer is over this row and the list's DataContext is
        // not editing; Not inverts IsEditing before And combines the two.
        var notEditing = AncestorBinding(typeof(ListBox), "DataContext.IsEditing");
        notEditing.Converter = BoolConverters.Not;
        buttons.Bind(Visual.IsVisibleProperty, new MultiBinding
        {
            Converter = BoolConverters.And,
            Bindings =
            {
                AncestorBinding(typeof(ListBoxItem), "IsPointerOver"),
                notEditing
            }
        });

        // Each button also has its own visibility binding, so its flag and the panel's condition
        // must both hold for it to show.
        buttons.Children.Add(BuildItemButton("DataContext.StartEditCommand", "Edit", "DataContext.IsEditable", "Rename (F2)"));
        buttons.Children.Add(BuildItemButton("DataContext.ArchiveItemCommand", "TrashBin", "DataContext.IsArchivingEnabled", "Hide From Library"));
        root.Children.Add(buttons);

        return root;
    }

    private ImageButton BuildItemButton(string commandPath, string imageKey, string visibilityPath, string toolTip)
    {
        var button = new ImageButton();
        button.Classes.Add("ItemButtonStyle");
        button.Bind(Button.CommandProperty, AncestorBinding(typeof(ListBox), commandPath));
        // The command lives on the list's DataContext and receives the row's item, so one command
        // instance serves every row.
        button.Bind(Button.CommandParameterProperty, AncestorBinding(typeof(ListBoxItem), "DataContext"));
        button.SetValue(ImageButton.DataProperty, this.FindResource(imageKey));
        button.ImageHeight = 16;
        button.ImageWidth = 16;
        button.Bind(Visual.IsVisibleProperty, AncestorBinding(typeof(ListBox), visibilityPath));
        ToolTip.SetTip(button, toolTip);
        return button;
    }

    /// <summary>
    /// FindAncestor binds to the nearest ancestor of the given type above the target in the visual
    /// tree.
    /// </summary>
    private static Binding AncestorBinding(Type ancestorType, string path)
    {
        return new Binding(path)
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
            {
                AncestorType = ancestorType
            }
        };
    }
}
