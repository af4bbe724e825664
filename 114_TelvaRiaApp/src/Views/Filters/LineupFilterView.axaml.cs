/*
 * Lineup filter control that loads its XAML and exposes a styled IsTeamColumnVisible property for
 * bindings and styles.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace TelvaRia.App.Views.Filters;

public partial class LineupFilterView : UserControl
{
    public LineupFilterView()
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
    /// Defaults to false, so the team column stays hidden unless a binding or setter turns it on.
    /// </summary>
    public static readonly StyledProperty<bool> IsTeamColumnVisibleProperty =
        AvaloniaProperty.Register<LineupFilterView, bool>(nameof(IsTeamColumnVisible), false);
}
