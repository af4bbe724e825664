/*
 * Loads its XAML layout and exposes IsTeamColumnVisible, a bool styled property that can be set
 * directly, bound, or styled.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using TelvaRia.Core.ViewModels.Tags;
using TelvaRia.Core.ViewModels.Tags.ExpressionBuilder;
using Pelberia.Views;

namespace TelvaRia.App.Views.TagQueryBuilder;

public class LineupTagView : UserControl
{
    public LineupTagView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    public bool IsTeamColumnVisible
    {
        get => GetValue(IsTeamColumnVisibleProperty);
        set => SetValue(IsTeamColumnVisibleProperty, value);
    }

    /// <summary>
    /// The property is registered under the CLR property's name so bindings resolve. Since no
    /// default is given, the value starts as false.
    /// </summary>
    public static readonly StyledProperty<bool> IsTeamColumnVisibleProperty = AvaloniaProperty
        .Register<LineupTagView, bool>(nameof(IsTeamColumnVisible));
}
