/*
 * Multi-practice save-report dialog view model: it adds no behaviour and passes the multi-practice
 * state provider to SaveReportDialogViewModel.
 */
using Pelberia.Baseball.App;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Core.ViewModels.MultiGame;

public sealed class MultiPracticeSaveReportDialogViewModel : SaveReportDialogViewModel
{
    public MultiPracticeSaveReportDialogViewModel(IMultiPracticeStateProvider stateProvider, IApplicationStateProvider appState)
        : base(stateProvider, appState)
    {
    }
}
