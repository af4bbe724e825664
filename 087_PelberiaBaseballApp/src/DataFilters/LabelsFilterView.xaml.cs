/*
 * Code-behind for a navigation view over LabelsDataFilterViewModel, whose constructor populates it
 * from its paired XAML markup.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Controls;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

/// <summary>
/// Interaction logic for LabelsFilterView.xaml
/// </summary>
public sealed partial class LabelsFilterView : NavigationViewBase<LabelsDataFilterViewModel>
{
    /// <summary>
    /// AvaloniaXamlLoader.Load builds this view's control tree from that markup.
    /// </summary>
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public LabelsFilterView()
    {
        // Until this call runs, the view has no child controls.
        InitializeComponent();
    }
}
