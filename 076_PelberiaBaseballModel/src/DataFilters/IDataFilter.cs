using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Filtering;
using Pelberia.Common.FilteringModel;

namespace Pelberia.Baseball.Model.DataFilters
{
    /// <summary>
    /// Base contract for all data filters.
    /// </summary>
    public interface IDataFilter : IEditableFilterFacetGroup<IMultiGameAtBatEvent>, IResetable
    {
        /// <summary>
        /// Gets predicate applied to Pitch objects
        /// </summary>
        IFilterPredicate<IMultiGameAtBatEvent> FilterPredicate { get; }
        /// <summary>
        /// Gets a flag indicating whether this filter should be
        /// applied on the server.
        /// </summary>
        bool IsServerFilter { get; }
        /// <summary>
        /// Gets whether this filter's configuration is valid.
        /// </summary>
        bool IsValid { get; }
        /// <summary>
        /// Stores the filter's current selection into the supplied state.
        /// </summary>
        /// <param name="selectionState">The state receiving the selection.</param>
        void SaveSelectionState(DataFilterSelectionState selectionState);
        /// <summary>
        /// Restores the filter from the supplied selection source.
        /// </summary>
        /// <param name="source">The source providing the saved selection.</param>
        void LoadFrom(IDataFilterSelectionSource source);
    }

    /// <summary>
    /// Marker interface for data filters that rely on lazily
    /// updated state (for example, asynchronous calculations).
    /// </summary>
    public interface ILazyUpdateStateDataFilter : IDataFilter
    {
        /// <summary>
        /// Gets a value indicating whether the filter's
        /// internal lazily computed state is current.
        /// </summary>
        bool LazyUpdateState { get; }
    }

    /// <summary>
    /// Represents a filter that can be loaded and negotiated
    /// against an active <see cref="IDataFilter"/> instance.
    /// </summary>
    public interface ILoadableDataFilter : ILoadableFacet
    {
        /// <summary>
        /// Evaluates the supplied filter and returns an opaque
        /// token representing this filter's loaded state.
        /// </summary>
        /// <param name="rootFilter">
        /// The filter to evaluate.
        /// </param>
        /// <returns>
        /// An opaque token describing the loaded state.
        /// </returns>
        object CreateLoadedToken(IDataFilter rootFilter);
    }

    /// <summary>
    /// Data filter scoped to velocity-related analysis and reporting.
    /// </summary>
    public interface IVelocityDataFilter : IDataFilter
    {
        /// <summary>
        /// Contextual prefix used when summarizing velocity filter.
        /// </summary>
        string SummaryPrefix { get; }
    }
}
