/*
 * View-option picker for reports. It defaults to Totals, PerGame and PerPossessions100 with the
 * first one selected; subclasses can replace the list through the protected setter.
 */
using ReactiveUI;
using TelvaRia.Core.ViewModels.ReportGrid;
using Pelberia.Common;
using System.Collections.Generic;
using System.Linq;

namespace TelvaRia.Core.ViewModels;

public class ReportsSetOptionsViewModel : ViewModelBase, IReportsSetOptionsViewModel
{
    private ReportsViewOption _selectedViewOption;

    public ReportsSetOptionsViewModel()
    {
        ViewOptions = new[]
        {
            ReportsViewOption.Totals,
            ReportsViewOption.PerGame,
            ReportsViewOption.PerPossessions100
        };

        SelectedViewOption = ViewOptions.First();
    }

    public IReadOnlyCollection<ReportsViewOption> ViewOptions { get; protected set; }

    public ReportsViewOption SelectedViewOption
    {
        get => _selectedViewOption;
        set => this.RaiseAndSetIfChanged(ref _selectedViewOption, value);
    }

    public void SetSelectedViewOption(ReportsViewOption viewOption)
    {
        // An option outside the list falls back to PerGame. For example, ShotTypes on a base
        // instance selects PerGame.
        SelectedViewOption = ViewOptions.Contains(viewOption) ? viewOption : ReportsViewOption.PerGame;
    }
}
