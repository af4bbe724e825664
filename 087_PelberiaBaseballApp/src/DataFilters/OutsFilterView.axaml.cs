/*
 * Code-behind for the outs filter view: the constructor loads the XAML markup, and a static
 * converter turns an outs count into display text.
 */
using Avalonia.Markup.Xaml;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class OutsFilterView : NavigationViewBase<OutsDataFilterViewModel>
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    /// <summary>
    /// Zero shows the Master.None resource text instead of "0"; any other count, such as 2, is
    /// shown as "2".
    /// </summary>
    public static readonly IValueConverter Converter = new FuncValueConverter<int, string>(value => value == 0 ? Master.None : value.ToString());

    public OutsFilterView()
    {
        InitializeComponent();
    }
}
