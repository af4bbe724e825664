using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Controls;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

/// <summary>
/// The data filter panel of the multi-game, multi-practice and data panel screens: the filter menu
/// and the editor of the selected filter, routed by <see cref="DataFilterViewModel.Router"/>.
/// </summary>
public sealed partial class DataFilterView : NavigationViewBase<DataFilterViewModel>
{
    /// <summary>
    /// Width of the panel's column while a filter editor is open beside the menu.
    /// </summary>
    private const double EditorColumnWidth = 560;

    public DataFilterView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The host of the selected filter's editor; the screens read its IsEmpty to show the
    /// expand button.
    /// </summary>
    public RoutedViewHost RoutedViewHost { get; private set; }

    /// <summary>
    /// The range editors' delete mode is enabled while there is a range to delete.
    /// </summary>
    public static IValueConverter IsDeleteRangeModeEnabled { get; } =
        new FuncValueConverter<int, bool>(count => count > 0);

    /// <summary>
    /// The column holding the panel sizes to the menu alone until a filter is selected.
    /// </summary>
    public static IValueConverter GridColumn1Width { get; } =
        new FuncValueConverter<DataFilterMenuItem, GridLength>(menu =>
            menu == DataFilterMenuItem.None ? GridLength.Auto : new GridLength(EditorColumnWidth));

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        RoutedViewHost = this.FindControl<RoutedViewHost>("routedViewHost");
    }
}
