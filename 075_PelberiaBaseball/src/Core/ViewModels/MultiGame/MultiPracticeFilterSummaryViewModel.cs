/*
 * Multi-practice filter summary view model: it adds no behaviour and passes the multi-practice
 * state provider to FilterSummaryViewModel.
 */
using Pelberia.Baseball.App;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.MultiGame.VisualFilters;

namespace Pelberia.Baseball.Core.ViewModels.MultiGame;

public sealed class MultiPracticeFilterSummaryViewModel : FilterSummaryViewModel
{
    public MultiPracticeFilterSummaryViewModel(IMultiPracticeStateProvider stateProvider, IApplicationStateProvider appState)
        : base(stateProvider, appState)
    {
    }
}
