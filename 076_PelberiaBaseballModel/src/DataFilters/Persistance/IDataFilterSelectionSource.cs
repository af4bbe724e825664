using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Model.DataFilters.Persistance
{
    /// <summary>
    /// Supplies the current selection state, games, and pitches needed to save a filter.
    /// </summary>
    public interface IDataFilterSelectionSource
    {
        /// <summary>
        /// Gets the current selection state as of the last <see cref="IDataFilter.SaveSelectionState"/> call.
        /// </summary>
        DataFilterSelectionState State { get; }

        /// <summary>
        /// Gets the games currently loaded in the source.
        /// </summary>
        IEnumerable<IMultiGameGame> Games { get; }

        /// <summary>
        /// Gets the pitches currently loaded in the source.
        /// </summary>
        IEnumerable<IMultiGameAtBatEvent> Pitches { get; }
    }
}
