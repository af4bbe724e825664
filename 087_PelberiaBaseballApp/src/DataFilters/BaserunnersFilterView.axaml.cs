/*
 * A view that loads its XAML markup when constructed and exposes a parentheses format string and a
 * converter that turns baserunner options into localized display text.
 */
using Avalonia.Data.Converters;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Views;
using Pelberia.Baseball.Core.ViewModels.DataFilters;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class BaserunnersFilterView :
    NavigationViewBase<BaserunnersDataFilterViewModel>
{
    public BaserunnersFilterView()
    {
        InitializeComponent(true);
    }

    /// <summary>
    /// Passing false skips loading the markup.
    /// </summary>
    private void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
            global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
    }

    /// <summary>
    /// Formatting "3" with this gives "(3)".
    /// </summary>
    public static string FmtBrackets { get; } = "({0})";

    public static readonly IValueConverter BaserunnersOption = new FuncValueConverter<BaserunnersOption, string>(value =>
    {
        // Uses the option's enum name as the resource key.
        var result = Pelberia.Baseball.Resources.Core.Baserunners.ResourceManager.GetString(value.ToString());
        if (string.IsNullOrEmpty(result))
        {
            // If there is no localized entry, or it is empty, the raw enum name is shown instead.
            result = value.ToString();
        }
        return result;
    });
}
