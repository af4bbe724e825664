using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class HitSpeedFilterView : NavigationViewBase<HitSpeedDataFilterViewModel>
{
    public HitSpeedFilterView()
    {
        // Loads the paired markup; without it the panel has no controls.
        InitializeComponent();
    }
}
