namespace Pelberia.Baseball.Model.MultiGame.VisualFilters;

/// <summary>
/// Interface for a visual filter.
/// </summary>
public interface IVisualFilter
{
    /// <summary>
    /// Saves the state of all data in this visual filter.
    /// </summary>
    /// <param name="state">Receives the state of the filters.</param>
    void SaveState(VisualFilterSelectionState state);

    /// <summary>
    /// Loads the state of the visual filters.
    /// </summary>
    /// <param name="state">Contains the state of the filters.</param>
    void Load(VisualFilterSelectionState state);
}
