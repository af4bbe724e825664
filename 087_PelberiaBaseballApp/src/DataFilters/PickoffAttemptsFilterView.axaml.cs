/*
 * View for the pickoff-attempts filter; construction loads its XAML layout, and static members
 * give bindings a format string and a Pickoff-to-text converter.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;

using Pelberia.Views;
using Pelberia.Baseball.Controls;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Resources;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class PickoffAttemptsFilterView : NavigationViewBase<PickoffAttemptsFilterViewModel>
{
    private void InitializeComponent() => global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);

    public PickoffAttemptsFilterView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Composite format that wraps one value in parentheses, so 3 becomes "(3)".
    /// </summary>
    public static string FmtBrackets { get; } = "({0})";
    
    /// <summary>
    /// Converts each Pickoff value to the string that EnumLocalization.GetName returns for it.
    /// </summary>
    public static readonly IValueConverter PickoffOption = new FuncValueConverter<Core.ViewModels.DataFilters.Pickoff.Pickoff, string>(global::Pelberia.Baseball.Resources.EnumLocalization.GetName<Core.ViewModels.DataFilters.Pickoff.Pickoff>);
}
