using System;
using Pelberia.Baseball.Core.Services;
using Pelberia.Common.ViewModels;

namespace Pelberia.Baseball.Core.ViewModels.Persistence;

/// <summary>
/// The saved reports page; its tab choice is kept in the saved report state, so it stands when
/// the page is left and opened again (the main view model clears it on log out).
/// </summary>
public sealed class SavedReportsViewModel : RoutableViewModelBase, ISavedReportsViewModel
{
    private readonly ISavedReportStateProvider _savedReportState;

    public SavedReportsViewModel(ISavedReportStateProvider savedReportState)
    {
        _savedReportState = savedReportState ?? throw new ArgumentNullException(nameof(savedReportState));
    }

    public bool IsMyReportTab
    {
        // A tab never chosen (null) opens on "my reports".
        get => _savedReportState.SavedReportsOrdering.IsMyReportTab ?? true;
        set
        {
            var ordering = _savedReportState.SavedReportsOrdering;
            ordering.IsMyReportTab = value;
            _savedReportState.SavedReportsOrdering = ordering;
        }
    }

    public bool IsFullScreen => false;

    public void OnNavigateTo(IRootViewModel nextViewModel)
    {
    }

    public void OnNavigateFrom(IRootViewModel previousViewModel)
    {
    }
}
