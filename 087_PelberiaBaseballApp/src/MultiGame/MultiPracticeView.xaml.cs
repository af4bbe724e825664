using Pelberia.Baseball.App.Controllers;
using Pelberia.Baseball.App.DataFilters;
using Pelberia.Baseball.App.Dialogs;
using Pelberia.Baseball.App.Extensions;
using Pelberia.Baseball.App.Filters;
using Pelberia.Baseball.App.Menus;
using Pelberia.Baseball.Core.ViewModels;
using Pelberia.Baseball.Core.ViewModels.MultiGame;
using Pelberia.Controls;
using Pelberia.Controls.Buttons;
using Pelberia.Controls.Controllers;
using Synergy.IOC;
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
