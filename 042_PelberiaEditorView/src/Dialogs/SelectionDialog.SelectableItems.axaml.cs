/*
 * Builds in code the visual for one row of a selectable list: a three-column grid holding a
 * checkbox, a trimmed label and a panel of rename and archive buttons. Commands and visibility
 * flags come from the enclosing ListBox's DataContext, reached through relative-source bindings
 * made by AncestorBinding. The row's own data item is passed as the command parameter, so the
 * shared commands know which entry to act on. Both a pointer release on the row and the checkbox
 * are wired to ToggleSelectionCommand.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using System;
using System.Reactive.Linq;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Xaml.Interactions.Core;
using Avalonia.Xaml.Interactivity;
using ReactiveUI;
using Pelberia.Themes.Avalonia.Behaviors;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Dialogs
{
    public partial class SelectionDialog : DialogBase
    {
        private Control CreateSelectionItem()
        {
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"),
                Margin = new Thickness(0, -5, 0, -5),
                Background = Brushes.Transparent
            };
            grid.Classes.Add("GridItemHolderStyle");

            var toggleAction = new InvokeCommandAction();
            toggleAction.Bind(InvokeCommandAction.CommandProperty, AncestorBinding("DataContext.ToggleSelectionCommand", typeof(ListBox)));
            // An empty Binding passes the row's current data context, the item itself, as the
            // parameter.
            toggleAction.Bind(InvokeCommandAction.CommandParameterProperty, new Binding());

            var releasedTrigger = new EventTriggerBehavior { EventName = "PointerReleased" };
            releasedTrigger.Actions.Add(toggleAction);
            Interaction.GetBehaviors(grid).Add(releasedTrigger);

            var checkBox = new CheckBox { Name = "CheckBox" };
            checkBox.Classes.Add("ItemSelectionCheckBoxStyle");
            checkBox.Bind(Button.CommandProperty, AncestorBinding("DataContext.ToggleSelectionCommand", typeof(ListBox)));
            checkBox.Bind(Button.CommandParameterProperty, new Binding());
            grid.Children.Add(checkBox);

            var label = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis };
            label.Classes.Add("ItemDisplayLabelStyle");
            Grid.SetColumn(label, 1);
            // The label's colour follows the checkbox state through the
            // IsCheckedToForegroundConverter resource, looked up from this dialog, so that
            // resource must be reachable from here.
            label.Bind(TextBlock.ForegroundProperty, new Binding("IsChecked")
            {
                Source = checkBox,
                Converter = (IValueConverter)this.FindResource("IsCheckedToForegroundConverter")
            });
            Interaction.GetBehaviors(label).Add(new TextBlockAutoToolTipWhenTrimmedBehavior());
            grid.Children.Add(label);

            var buttonsPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 5
            };
            Grid.SetColumn(buttonsPanel, 2);
            // The buttons show only when both inputs are true: the pointer is over this
            // ListBoxItem and the list is not editing. For example, hovering while IsEditing is
            // true gives true AND Not(true), which is false, so the buttons stay hidden.
            var visibility = new MultiBinding { Converter = BoolConverters.And };
            visibility.Bindings.Add(AncestorBinding("IsPointerOver", typeof(ListBoxItem)));
            var notEditing = AncestorBinding("DataContext.IsEditing", typeof(ListBox));
            notEditing.Converter = BoolConverters.Not;
            visibility.Bindings.Add(notEditing);
            buttonsPanel.Bind(Visual.IsVisibleProperty, visibility);
            grid.Children.Add(buttonsPanel);

            var renameButton = new ImageButton { ImageHeight = 16, ImageWidth = 16 };
            renameButton.Classes.Add("ItemButtonStyle");
            renameButton.Bind(Button.CommandProperty, AncestorBinding("DataContext.StartEditCommand", typeof(ListBox)));
            // The parameter is taken from the ListBoxItem's DataContext, which identifies the
            // row's data item.
            renameButton.Bind(Button.CommandParameterProperty, AncestorBinding("DataContext", typeof(ListBoxItem)));
            renameButton.SetValue(ImageButton.DataProperty, this.FindResource("Edit"));
            // Each button also has its own visibility flag, so the panel can be showing yet
            // contain no visible buttons.
            renameButton.Bind(Visual.IsVisibleProperty, AncestorBinding("DataContext.IsEditable", typeof(ListBox)));
            ToolTip.SetTip(renameButton, "Rename (F2)");
            buttonsPanel.Children.Add(renameButton);

            var archiveButton = new ImageButton { ImageHeight = 16, ImageWidth = 16 };
            archiveButton.Classes.Add("ItemButtonStyle");
            archiveButton.Bind(Button.CommandProperty, AncestorBinding("DataContext.ArchiveItemCommand", typeof(ListBox)));
            archiveButton.Bind(Button.CommandParameterProperty, AncestorBinding("DataContext", typeof(ListBoxItem)));
            archiveButton.SetValue(ImageButton.DataProperty, this.FindResource("TrashBin"));
            archiveButton.Bind(Visual.IsVisibleProperty, AncestorBinding("DataContext.IsArchivingEnabled", typeof(ListBox)));
            ToolTip.SetTip(archiveButton, "Hide From Library");
            buttonsPanel.Children.Add(archiveButton);

            return grid;
        }

        /// <summary>
        /// FindAncestor resolves the path against the nearest ancestor of the given type, letting
        /// row controls reach the list-level view model and item state.
        /// </summary>
        private static Binding AncestorBinding(string path, Type ancestorType)
        {
            return new Binding(path)
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = ancestorType }
            };
        }
    }
}
