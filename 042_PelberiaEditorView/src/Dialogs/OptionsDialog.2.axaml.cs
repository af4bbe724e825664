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
    private void AddOptionsResources()
    {
        Resources["HotKeyDescriptionSelector"] = new HotKeyDescriptionSelector();
        // A description with no hotkey assigned renders as "(Add)", so an unbound action still
        // shows something clickable.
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
        // Each template call builds a fresh row, so no control instance is shared between items.
        Resources["AppActionTemplate"] = new FuncDataTemplate<AppAction>((_, _) => BuildAppActionRow());
        Resources["AppActionHotKeyTemplate"] = new FuncDataTemplate<AppAction>((_, _) => BuildAppActionHotKeys());
    }

    private Control BuildFooter()
    {
        // The "*" middle column pushes the status notice left and the buttons right.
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
        // The whole notice hides with HasUnsavedChanges; the bar inside is fixed to IsChanged =
        // true because it only ever appears while there are changes.
        changes.Bind(Visual.IsVisibleProperty, new Binding("HasUnsavedChanges"));
        status.Children.Add(changes);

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
        // Binding with no path passes the dialog's DataContext itself as Content, so the OK/Cancel
        // template binds against the same view model as the rest of the dialog.
        buttons.Bind(ContentControl.ContentProperty, new Binding());
        buttons.ContentTemplate = this.FindResource("OkCancelDialogTemplate") as IDataTemplate;
        grid.Children.Add(buttons);

        return grid;
    }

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
        name.Bind(TextBlock.TextProperty, new Binding("Name"));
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
        // The info button shows only when Description is non-null, so actions without a
        // description get no empty tooltip.
        info.Bind(Visual.IsVisibleProperty, new Binding("Description") { Converter = ObjectConverters.IsNotNull });
        info.Bind(ToolTip.TipProperty, new Binding("Description"));
        grid.Children.Add(info);

        return grid;
    }
}
