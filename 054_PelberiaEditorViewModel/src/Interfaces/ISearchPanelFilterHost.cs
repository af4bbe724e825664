/*
 * Search panel side of filter snapshots: captures the current filters, applies a snapshot, signals
 * filter changes, and names its sport scope key.
 */
using System.Reactive;
using Pelberia.Editor.ViewModel.Services.SearchPanelFilters;

namespace Pelberia.Editor.ViewModel.Interfaces
{
    public interface ISearchPanelFilterHost
    {
        string SportScopeKey { get; }
        SearchPanelFilterSnapshot CaptureCurrent();
        void ApplySnapshot(SearchPanelFilterSnapshot snapshot);
        IObservable<Unit> FilterStateChanged { get; }
    }
}
