using Avalonia.Data;
using Avalonia.Data.Converters;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class BipTypeFilterView : NavigationViewBase<BipTypeFilterViewModel>
{
    public BipTypeFilterView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Shared by both item templates via x:Static; a null model gives an empty label.
    /// </summary>
    public static IValueConverter BipTypeName { get; } = new FuncValueConverter<BipTypeModel, string>(n => n?.Name ?? string.Empty);
}
