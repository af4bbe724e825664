/*
 * Builds in code the pieces of the options dialog that are not in markup. It stores converters,
 * data templates and an expander theme in the dialog's resources, builds the footer with its
 * unsaved-changes notice and OK/Cancel buttons, and builds the cells of the hot-key grid.
 * AddOptionsResources has to run before AddAppActionColumns and BuildHotKeyParts, because those
 * read their templates and converter back from the resources by key. Each hot-key cell's controls
 * are created fresh by FuncDataTemplate factories. Their buttons climb to the enclosing GridView
 * to reach the view model's assign commands.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.View.Controls;
using Pelberia.Editor.View.Converters;
using Pelberia.Editor.View.ValueConverters;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Dialogs;

public partial class OptionsDialog : DialogBase
{
    /// <summary>
    /// The foreground converter reads its two brushes with FindResource at this moment, so those
    /// theme resources must already be reachable from the dialog. If they are not, the `as` casts
    /// leave the brushes null.
    /// </summary>
    private void AddOptionsResources()
    {
        Resources["HotKeyDescriptionSelector"] = new HotKeyDescriptionSelector();
        Resources["HotKeyDescriptionToSegmentsConverter"] = new HotKeyDescriptionToSegmentsConverter { DefaultWhenNone = "(Add)" };
        Resources["HotKeyDescriptionToForegroundConverter"] = new HotKeyDescriptionToForegroundConverter
        {
            ActiveBrush = this.FindResource("P11T1") as IBrush,
            NonActiveBrush = this.FindResource("P10T2") as IBrush
        };
        Resources["BackForwardButtonsAmountConverter"] = new BackForwardButtonsAmountConverter();
        Resources["FullGamePlaybackToStringConverter"] = new FullGamePlaybackToStringConverter();
        Resources["SlidesPostOrderToStringConverter"] = new SlidesPostOrderToStringConverter();
        Resources["MatchingEnumToBoolConverter"] = new MatchingEnumToBoolConverter();
        // Both factories ignore the item they are given. The built controls take the AppAction
        // through their bindings on the DataContext that the cell supplies.
        Resources["AppActionTemplate"] = new FuncDataTemplate<AppAction>((_, _) => BuildAppActionRow());
        Resources["AppActionHotKeyTemplate"] = new FuncDataTemplate<AppAction>((_, _) => BuildAppActionHotKeys());
        Resources["HotkeysRowGroupExpanderButtonTheme"] = CreateExpanderToggleTheme();
    }

    private Control BuildFooter()
    {
        // The footer has three columns: status on the left, a stretching gap, and the buttons on
        // the right.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"),
            Margin = new Thickness(30, 0, 0, 0),
            VerticalAlignment = VerticalAlignment.Center
        };

        var status = new StackPanel
        {
            VerticalAlignment = VerticalAlignment.Center,
            Orientation = Orientation.Horizontal,
            Spacing = 8
        };
        Grid.SetColumn(status, 0);
        grid.Children.Add(status);

        var changes = new StackPanel
        {
            VerticalAlignment = VerticalAlignment.Center,
            Orientation = Orientation.Horizontal,
            Spacing = 8
        };
        // The notice shows only while the DataContext's HasChanges is true.
        changes.Bind(Visual.IsVisibleProperty, new Binding("HasChanges"));
        status.Children.Add(changes);

        // IsChanged is fixed to true, so the bar always draws the changed marker. Whether it shows
        // at all depends on the parent panel's binding.
        changes.Children.Add(new OptionsSettingChangeBar
        {
            Height = 30,
            VerticalAlignment = VerticalAlignment.Center,
            IsChanged = true
        });

        changes.Children.Add(new TextBlock
        {
            VerticalAlignment = VerticalAlignment.Center,
            Foreground = this.FindResource("P10T1") as IBrush,
            Text = "You have unsaved changes"
        });

        var buttons = new ContentControl();
        Grid.SetColumn(buttons, 2);
        // A path-less binding passes the dialog's own DataContext as content, so the OK/Cancel
        // template binds to the same object that supplies HasChanges.
        buttons.Bind(ContentControl.ContentProperty, new Binding());
        buttons.ContentTemplate = this.FindResource("OkCancelDialogTemplate") as IDataTemplate;
        grid.Children.Add(buttons);

        return grid;
    }

    /// <summary>
    /// Static and stateless: the name fills the star column and the info button takes the
    /// auto-sized column beside it.
    /// </summary>
    private static Control BuildAppActionRow()
    {
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            VerticalAlignment = VerticalAlignment.Center
        };

        var name = new TextBlock
        {
            VerticalAlignment = VerticalAlignment.Center,
            TextAlignment = TextAlignment.Left
        };
        name.Bind(TextBlock.TextProperty, new Binding("Description"));
        grid.Children.Add(name);

        var info = new ImageButton
        {
            Margin = new Thickness(5, 0, 0, 0),
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Center
        };
        info.Classes.Add("InfoButtonStyle");
        info.Classes.Add("CursorArrow");
        Grid.SetColumn(info, 1);
        // The info button shows only when InfoTooltip is non-null, so actions without one get no
        // empty tooltip.
        info.Bind(Visual.IsVisibleProperty, new Binding("InfoTooltip") { Converter = ObjectConverters.IsNotNull });
        info.Bind(ToolTip.TipProperty, new Binding("InfoTooltip"));
        grid.Children.Add(info);

        return grid;
    }

    /// <summary>
    /// The hot keys of one action: the primary and alternate key buttons, which open the assign
    /// dialog through the view model's commands, or the fixed shortcut text of a system hot key.
    /// </summary>
    private Control BuildAppActionHotKeys()
    {
        // Two equal star columns hold the primary and alternate buttons, with a fixed 12-unit gap
        // between them.
        var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("*,12,*") };
        grid.Children.Add(BuildHotKeyButton(0, "Key", "AssignHotKeyCommand"));
        grid.Children.Add(BuildHotKeyButton(2, "AlternativeKey", "AssignAlternateHotKeyCommand"));

        var system = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        // The system text spans all three columns. While IsSystemHotkey is true it replaces the
        // buttons, which are hidden by the Not converter in BuildHotKeyButton.
        Grid.SetColumnSpan(system, 3);
        system.Bind(Visual.IsVisibleProperty, new Binding("IsSystemHotkey"));
        system.Bind(TextBlock.TextProperty, new Binding("ShortcutDisplayText"));
        grid.Children.Add(system);
        return grid;
    }

    private Button BuildHotKeyButton(int column, string hotKeyPath, string commandName)
    {
        var button = new Button { Width = 145, Height = 32 };
        Grid.SetColumn(button, column);
        button.Bind(Visual.IsVisibleProperty, new Binding("IsSystemHotkey") { Converter = BoolConverters.Not });
        // The content is the chosen hot-key description, passed through its own
        // HotKeyDescriptionSelector instance rather than the one stored in resources.
        button.Bind(ContentControl.ContentProperty, new Binding(hotKeyPath) { Converter = new HotKeyDescriptionSelector() });
        // The key's text shows as its parts (a chip per key), an unassigned key as "(Add)".
        button.ContentTemplate = new FuncDataTemplate<object>((_, _) => BuildHotKeyParts());
        // The command sits on the GridView's view model, not on the row's AppAction, so the
        // binding climbs to that ancestor. The row's AppAction is passed as the parameter just
        // below, which lets one command serve every row.
        button.Bind(Button.CommandProperty, new Binding("DataContext." + commandName)
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(GridView) }
        });
        button.Bind(Button.CommandParameterProperty, new Binding());
        return button;
    }

    private Control BuildHotKeyParts()
    {
        var parts = new ItemsControl
        {
            ItemsPanel = new FuncTemplate<Panel?>(() => new StackPanel { Orientation = Orientation.Horizontal }),
            ItemTemplate = new FuncDataTemplate<HotKeyDisplaySegment>((_, _) => CreateHotkeyPartView())
        };
        // The button's content, the selected description, becomes the items source as a list of
        // segments. The non-null cast assumes AddOptionsResources has already stored this
        // converter.
        parts.Bind(ItemsControl.ItemsSourceProperty, new Binding { Converter = (IValueConverter)Resources["HotKeyDescriptionToSegmentsConverter"]! });
        return parts;
    }

    /// <summary>
    /// The hot-key list's columns: the action's name beside its hot keys.
    /// </summary>
    private void AddAppActionColumns(DataGrid hotkeys)
    {
        // The row-group headers get a theme built in code, alongside the expander toggle theme
        // stored in resources.
        hotkeys.RowGroupTheme = CreateRowGroupHeaderTheme();
        hotkeys.Columns.Add(new DataGridTemplateColumn
        {
            Header = "Action",
            Width = new DataGridLength(1, DataGridLengthUnitType.Star),
            CellTemplate = (IDataTemplate)Resources["AppActionTemplate"]
        });
        // The hot-keys column sets no width, so it keeps the DataGrid's default sizing, while the
        // action column takes the remaining space.
        hotkeys.Columns.Add(new DataGridTemplateColumn { Header = "Hot keys", CellTemplate = (IDataTemplate)Resources["AppActionHotKeyTemplate"] });
    }
}
