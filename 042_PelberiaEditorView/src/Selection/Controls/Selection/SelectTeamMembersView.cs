using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Pelberia.Editor.View.ValueConverters;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Selection.Controls.Selection;

/// <summary>
/// The right side of the team members dialog (its DataContext is the dialog's view model): the
/// members picked so far, each with its share permission (viewer or editor) and a remove button,
/// under a row that sets one permission for all of them.
/// </summary>
public class SelectTeamMembersView : UserControl
{
    private static readonly MatchingEnumToBoolConverter MatchingPermission = new();

    public SelectTeamMembersView()
    {
        var root = new Grid { RowDefinitions = new RowDefinitions("Auto,Auto,*"), Margin = new Thickness(0, 8, 0, 0) };

        var title = new TextBlock { Margin = new Thickness(10, 0, 10, 5) };
        title.Bind(TextBlock.TextProperty, new Binding("TeamMembersTab.ResultItemsCount") { StringFormat = "Shared With ({0})" });
        root.Children.Add(title);

        var bulkRow = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 5, Margin = new Thickness(10, 0, 10, 5) };
        bulkRow.Bind(IsVisibleProperty, new Binding("TeamMembersTab.IsBulkSharePermissionVisible"));
        bulkRow.Children.Add(new TextBlock { Text = "All:", VerticalAlignment = VerticalAlignment.Center });
        bulkRow.Children.Add(PermissionButton(TeamMemberSharePermission.Viewer, "TeamMembersTab.SetAllSharePermissionCommand",
            new Binding("TeamMembersTab.IsBulkSharePermissionViewer"), "Viewers"));
        bulkRow.Children.Add(PermissionButton(TeamMemberSharePermission.Editor, "TeamMembersTab.SetAllSharePermissionCommand",
            new Binding("TeamMembersTab.IsBulkSharePermissionEditor"), "Editors"));
        Grid.SetRow(bulkRow, 1);
        root.Children.Add(bulkRow);

        var entries = new ItemsControl { Margin = new Thickness(10, 0, 10, 0), ItemTemplate = new FuncDataTemplate<SelectedTeamMemberEntryViewModel>((_, _) => BuildEntry()) };
        entries.Bind(ItemsControl.ItemsSourceProperty, new Binding("TeamMembersTab.SelectedMemberEntries"));
        var scroll = new ScrollViewer { Content = entries };
        Grid.SetRow(scroll, 2);
        root.Children.Add(scroll);

        Content = root;
    }

    private static Control BuildEntry()
    {
        var row = new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto,Auto"), MinHeight = 24 };

        var name = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis, VerticalAlignment = VerticalAlignment.Center };
        name.Bind(TextBlock.TextProperty, new Binding("Member.FullName"));
        row.Children.Add(name);

        var permissions = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 2 };
        foreach (var permission in new[] { TeamMemberSharePermission.Viewer, TeamMemberSharePermission.Editor })
        {
            permissions.Children.Add(PermissionButton(permission, "SetPermissionCommand",
                new Binding("Permission") { Converter = MatchingPermission, ConverterParameter = permission },
                permission == TeamMemberSharePermission.Viewer ? "Viewer" : "Editor"));
        }
        Grid.SetColumn(permissions, 1);
        row.Children.Add(permissions);

        var remove = new Button { Content = "✕", VerticalAlignment = VerticalAlignment.Center };
        remove.Classes.Add("RemoveButtonStyle");
        remove.Bind(Button.CommandProperty, new Binding("RemoveCommand"));
        ToolTip.SetTip(remove, "Remove Selection");
        Grid.SetColumn(remove, 2);
        row.Children.Add(remove);

        return row;
    }

    /// <summary>
    /// A permission toggle: checked while the bound state says this permission holds; a click runs
    /// the command with the permission. Its look (SharePermission Viewer/Editor) comes from the
    /// dialog's styles.
    /// </summary>
    private static ImageRadioButton PermissionButton(TeamMemberSharePermission permission, string commandPath, Binding isChecked, string toolTip)
    {
        var button = new ImageRadioButton { CommandParameter = permission };
        button.Classes.Add("SharePermission");
        button.Classes.Add(permission == TeamMemberSharePermission.Viewer ? "Viewer" : "Editor");
        button.Bind(Button.CommandProperty, new Binding(commandPath));
        isChecked.Mode = BindingMode.OneWay;
        button.Bind(ToggleButton.IsCheckedProperty, isChecked);
        ToolTip.SetTip(button, toolTip);
        return button;
    }
}
