using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Pelberia.Controls.ViewModels;

namespace Pelberia.Themes.Avalonia.Controls;

/// <summary>
/// The column filter popup over a <see cref="PropertyFilterViewModel"/> (its DataContext): a check
/// box a value to include, and Apply / Remove. Built in code, in its plainest form.
/// </summary>
public class FilterControl : UserControl
{
    public FilterControl()
    {
        var values = new ItemsControl
        {
            ItemTemplate = new FuncDataTemplate<CollectionFilterValue>((_, _) =>
            {
                var box = new CheckBox();
                box.Bind(ContentControl.ContentProperty, new Binding(nameof(CollectionFilterValue.DisplayValue)));
                box.Bind(ToggleButton.IsCheckedProperty, new Binding(nameof(CollectionFilterValue.IsIncluded)) { Mode = BindingMode.TwoWay });
                return box;
            }),
        };
        values.Bind(ItemsControl.ItemsSourceProperty, new Binding(nameof(PropertyFilterViewModel.FilterableValues)));

        var apply = new Button { Content = "Apply" };
        apply.Bind(Button.CommandProperty, new Binding(nameof(PropertyFilterViewModel.ApplyCommand)));
        var remove = new Button { Content = "Remove" };
        remove.Bind(Button.CommandProperty, new Binding(nameof(PropertyFilterViewModel.RemoveCommand)));

        Content = new StackPanel
        {
            Margin = new global::Avalonia.Thickness(6),
            Spacing = 6,
            Children =
            {
                new ScrollViewer { MaxHeight = 300, Content = values },
                new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6, Children = { apply, remove } },
            },
        };
    }
}
