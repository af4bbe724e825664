/*
 * Options for game reports: the base Totals, PerGame and PerPossessions100 list, with ShotTypes
 * added.
 */
using System.Linq;
using TelvaRia.Core.ViewModels.ReportGrid;

namespace TelvaRia.Core.ViewModels;

public class ReportsSetGamesOptionsViewModel : ReportsSetOptionsViewModel
{
    public ReportsSetGamesOptionsViewModel()
    {
        // Union keeps the base order and drops duplicates. The selection made in the base
        // constructor stays on Totals.
        ViewOptions = ViewOptions.Union(new []
            {
                ReportsViewOption.ShotTypes
            })
            .ToArray();
    }
}
