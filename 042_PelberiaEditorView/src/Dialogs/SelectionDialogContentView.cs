using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Pelberia.Editor.View.ValueConverters;

namespace Pelberia.Editor.View.Dialogs;

/// <summary>
/// The page of one selection tab (its DataContext is the tab's view model): the search box, the
/// Add button, the "Select All" header with the count of checked items, and the list of available
/// items, each with the check box that moves it in or out of the tab's result.
/// </summary>
public class SelectionDialogContentView : UserControl
{
    private static readonly SelectionDialogItemIsSelectedConverter IsSelectedConverter = new();
    private static readonly SelectionDialogItemDisplayNameConverter DisplayNameConverter = new();

    public SelectionDialogContentView() : this(null, null)
    {
    }

    /// <summary>
    /// A dialog's own row and header button (the team members dialog's member rows with their groups, and its
    /// Groups picker) in place of the plain ones.
    /// </summary>
    public SelectionDialogContentView(Func<Control>? buildItem, Func<Control>? buildHeaderButton)
    {
        var root = new Grid { RowDefinitions = new RowDefinitions("Auto,Auto,Auto,*") };

        var search = new TextBox { Margin = new Thickness(2, 4, 2, 2), Watermark = "Search" };
        search.Classes.Add("clearButton");
        search.Classes.Add("searchIcon");
        search.Bind(TextBox.TextProperty, new Binding("AllAvailableItems.SearchText"));
        root.Children.Add(search);

        var addButton = new Button { Content = "Add", Margin = new Thickness(2), HorizontalAlignment = HorizontalAlignment.Left };
        addButton.Classes.Add("DialogButtonStyle");
        addButton.Bind(Button.CommandProperty, new Binding("AddNewItemCommand"));
        addButton.Bind(IsVisibleProperty, new Binding("CanAddNewItems"));
        Grid.SetRow(addButton, 1);
        root.Children.Add(addButton);

        var header = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto") };
        header.Bind(IsVisibleProperty, new Binding("IsSelectionHeaderVisible"));
        var selectAll = new CheckBox { Content = "Select All", Margin = new Thickness(12.5, 5, 5, 2) };
        selectAll.Bind(ToggleButton.IsCheckedProperty, new Binding("AreAllAvailableItemsChecked"));
        header.Children.Add(selectAll);
        var count = new TextBlock { Margin = new Thickness(2), HorizontalAlignment = HorizontalAlignment.Right };
        count.Bind(TextBlock.TextProperty, new MultiBinding
        {
            StringFormat = "Selected ({0}/{1})",
            Bindings = { new Binding("AllAvailableCheckedItems.Count"), new Binding("AllAvailableItems.ItemsProxy.Count") }
        });
        Grid.SetColumn(count, 1);
        header.Children.Add(count);
        if (buildHeaderButton?.Invoke() is { } headerButton)
        {
            Grid.SetColumn(headerButton, 2);
            header.Children.Add(headerButton);
        }
        Grid.SetRow(header, 2);
        root.Children.Add(header);

        var list = new ListBox { Margin = new Thickness(2), ItemTemplate = new FuncDataTemplate<object>((_, _) => (buildItem ?? BuildItem)()) };
        list.Classes.Add("ItemsListBoxStyle");
        list.Classes.Add("ListBoxGridStyle");
        ScrollViewer.SetHorizontalScrollBarVisibility(list, ScrollBarVisibility.Disabled);
        list.Bind(ItemsControl.ItemsSourceProperty, new Binding("AllAvailableItems.ItemsProxy"));
        list.Bind(ListBox.SelectionModeProperty, new Binding("SelectionMode") { Converter = new Infrastructure.ValueConverters.CommonToAvaloniaSelectionModeConverter() });
        Grid.SetRow(list, 3);
        root.Children.Add(list);

        Content = root;
    }

    /// <summary>
    /// One available item: its check box shows whether the tab's result holds it and toggles it;
    /// its name is the tab's display text for it.
    /// </summary>
    private static Control BuildItem()
    {
        var row = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*"), MinHeight = 20 };

        var checkBox = new CheckBox();
        checkBox.Classes.Add("ItemSelectionCheckBoxStyle");
        checkBox.Bind(Button.CommandProperty, ListBoxBinding("DataContext.ToggleSelectionCommand"));
        checkBox.Bind(Button.CommandParameterProperty, new Binding());
        checkBox.Bind(ToggleButton.IsCheckedProperty, new MultiBinding
        {
            Converter = IsSelectedConverter,
            Mode = BindingMode.OneWay,
            Bindings = { new Binding(), ListBoxBinding("DataContext"), ListBoxBinding("DataContext.ResultItemsCount") }
        });
        row.Children.Add(checkBox);

        var name = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis, VerticalAlignment = VerticalAlignment.Center };
        name.Bind(TextBlock.TextProperty, new MultiBinding
        {
            Converter = DisplayNameConverter,
            Bindings = { new Binding(), ListBoxBinding("DataContext") }
        });
        Grid.SetColumn(name, 1);
        row.Children.Add(name);

        return row;
    }

    private static Binding ListBoxBinding(string path) => new(path)
    {
        RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(ListBox) }
    };
}
