/*
 * Builds in code one team-member row for the dialog: a three-column grid holding a Viewer/Editor
 * permission toggle, the member's name and a remove button. All bindings resolve against the row's
 * own DataContext, so the item object must expose Member.FullName, RemoveCommand,
 * SetPermissionCommand and Permission. CreatePermissionButton makes each permission button, and
 * BuildTeamMemberItem calls it once per permission level. Brushes, geometry and the converter are
 * looked up from this dialog's resources; the `as` casts leave a property null if a resource is
 * missing or of another type.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Xaml.Interactivity;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Themes.Avalonia.Behaviors;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Dialogs;

public partial class SelectTeamMembersDialog : DialogBase
{
    private Control BuildTeamMemberItem()
    {
        // The Auto columns size to the toggle and the remove button, and the star column gives the
        // name whatever width is left, so the name is the part that gets trimmed.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto")
        };
        grid.Classes.Add("GridItemHolderStyle");

        var permissionBorder = new Border();
        permissionBorder.Classes.Add("SharePermissionToggle");
        Grid.SetColumn(permissionBorder, 0);
        grid.Children.Add(permissionBorder);

        var permissionPanel = new StackPanel
        {
            Orientation = Orientation.Horizontal
        };
        permissionBorder.Child = permissionPanel;

        permissionPanel.Children.Add(CreatePermissionButton("Viewer", TeamMemberSharePermission.Viewer));
        // A 1 by 20 rectangle divides the two permission buttons.
        permissionPanel.Children.Add(new Rectangle
        {
            Width = 1d,
            Height = 20d,
            Fill = this.FindResource("P6") as IBrush
        });
        permissionPanel.Children.Add(CreatePermissionButton("Editor", TeamMemberSharePermission.Editor));

        var nameText = new TextBlock
        {
            TextTrimming = TextTrimming.CharacterEllipsis
        };
        Grid.SetColumn(nameText, 1);
        nameText.Bind(TextBlock.TextProperty, new Binding("Member.FullName"));
        // The behavior shows the full name as a tooltip when the ellipsis cuts it short.
        Interaction.GetBehaviors(nameText).Add(new TextBlockAutoToolTipWhenTrimmedBehavior());
        grid.Children.Add(nameText);

        var actionsPanel = new StackPanel
        {
            VerticalAlignment = VerticalAlignment.Center,
            Orientation = Orientation.Horizontal,
            Spacing = 10d
        };
        Grid.SetColumn(actionsPanel, 2);
        grid.Children.Add(actionsPanel);

        var removeButton = new Button
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center
        };
        removeButton.Classes.Add("RemoveButtonStyle");
        removeButton.Bind(Button.CommandProperty, new Binding("RemoveCommand"));
        ToolTip.SetTip(removeButton, "Remove Selection");
        actionsPanel.Children.Add(removeButton);

        var removeIcon = new global::Avalonia.Controls.Shapes.Path
        {
            Data = this.FindResource("GenericRemove") as Geometry,
            Fill = this.FindResource("P5") as IBrush
        };
        var iconCanvas = new Canvas
        {
            Width = 24d,
            Height = 24d
        };
        iconCanvas.Children.Add(removeIcon);
        // The Viewbox scales the 24 by 24 icon canvas to the button's size.
        removeButton.Content = new Viewbox
        {
            Child = iconCanvas
        };

        return grid;
    }

    private ImageRadioButton CreatePermissionButton(string permissionName, TeamMemberSharePermission permission)
    {
        var button = new ImageRadioButton();
        button.Classes.Add("SharePermission");
        // The permission name becomes a style class and also the tooltip, so styles can tell
        // Viewer and Editor apart.
        button.Classes.Add(permissionName);
        button.Bind(Button.CommandProperty, new Binding("SetPermissionCommand"));
        // Both buttons share one command, and this parameter tells it which permission was picked.
        button.CommandParameter = permission;
        // The binding is OneWay, so a click never writes back to Permission and the change must
        // come through SetPermissionCommand. The converter gets this button's own permission as
        // its parameter.
        button.Bind(global::Avalonia.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding("Permission")
        {
            Mode = BindingMode.OneWay,
            Converter = this.FindResource("MatchingEnumToBoolConverter") as IValueConverter,
            ConverterParameter = permission
        });
        ToolTip.SetTip(button, permissionName);
        return button;
    }
}
