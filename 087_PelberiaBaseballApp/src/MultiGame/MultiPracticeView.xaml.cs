/*
 * Builds a navigation view over an IMultiPracticeViewModel: it loads its XAML and caches two named
 * child controls in fields.
 */
using Avalonia.Controls;
using Pelberia.Baseball.App.DataFilters;
using Pelberia.Baseball.App.Extensions;
using Pelberia.Baseball.Core.ViewModels;
using Pelberia.Baseball.Core.ViewModels.MultiGame;
using Pelberia.Controls;
using Pelberia.Views;

namespace Pelberia.Baseball.App.MultiGame;

public sealed partial class MultiPracticeView : NavigationViewBase<IMultiPracticeViewModel>
{
    internal global::Pelberia.Controls.SideExpander sideExpander;
    internal global::Pelberia.Baseball.App.DataFilters.DataFilterView DataFilterView;

    /// <summary>
    /// When loadXaml is false, the lookups still run; if no name scope exists, both fields stay
    /// null.
    /// </summary>
    private void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
        }
        var nameScope = global::Avalonia.Controls.NameScopeExtensions.FindNameScope(this);
        sideExpander = nameScope?.Find<global::Pelberia.Controls.SideExpander>("sideExpander");
        DataFilterView = nameScope?.Find<global::Pelberia.Baseball.App.DataFilters.DataFilterView>("DataFilterView");
    }

    public MultiPracticeView()
    {
        this.InitializeComponent();
    }
}
