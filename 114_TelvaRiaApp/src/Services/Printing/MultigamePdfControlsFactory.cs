using Avalonia.Controls;
using TelvaRia.App.Views.Printing.Multigame;
using TelvaRia.Core.ViewModels.Filters;

namespace TelvaRia.App.Services.Printing;

/// <summary>
/// The print controls of the multi-game report: the shared header, team summary and footer, and
/// the filtering summary page over the current filters' summary.
/// </summary>
public class MultigamePdfControlsFactory : PdfControlsFactory, IMultigamePdfControlsFactory
{
    private readonly IFiltersViewModelFactory _filtersViewModelFactory;

    public MultigamePdfControlsFactory(IFiltersViewModelFactory filtersViewModelFactory)
    {
        _filtersViewModelFactory = filtersViewModelFactory;
    }

    public Control GetFilteringSummary()
    {
        return new FilteringSummaryPage { DataContext = _filtersViewModelFactory.GetFiltrationSummaryViewModel() };
    }
}
