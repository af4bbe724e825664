using Avalonia.Data.Converters;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;
using Master = Pelberia.Baseball.Resources.Core.Master;

namespace Pelberia.Baseball.App.DataFilters;

public partial class ScoreFilterView : NavigationViewBase<ScoreDataFilterViewModel>
{
    /// <summary>
    /// Static so the XAML item templates can reach it through x:Static.
    /// </summary>
    public static IValueConverter WithinConverter { get; } =
        new FuncValueConverter<int, string>(value => ConvertCaption(Master.Within, value));

    public static IValueConverter UpConverter { get; } =
        new FuncValueConverter<int, string>(value => ConvertCaption(Master.Up, value));

    public static IValueConverter DownConverter { get; } =
        new FuncValueConverter<int, string>(value => ConvertCaption(Master.Down, value));

    public ScoreFilterView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Only 5 gets " &gt;= ", so it reads as "at least 5": 5 gives prefix + " &gt;= 5", and 3 gives
    /// prefix + " 3".
    /// </summary>
    private static string ConvertCaption(string prefix, int value) => string.Concat(prefix, value == 5 ? " >= " : " ", value);
}
