using Pelberia.Baseball.App.DataFilters;
using Pelberia.Baseball.App.Extensions;
using Pelberia.Baseball.Core.ViewModels;
using Pelberia.Baseball.Core.ViewModels.MultiGame;
using Pelberia.Controls;
using Pelberia.Views;

namespace Pelberia.Baseball.App.MultiGame;

public sealed partial class MultiPracticeView : NavigationViewBase<IMultiPracticeViewModel>
{
    public MultiPracticeView()
    {
        // Loads the XAML layout; named elements such as sideExpander and DataFilterView exist only
        // after this call.
        this.InitializeComponent();
    }
}
