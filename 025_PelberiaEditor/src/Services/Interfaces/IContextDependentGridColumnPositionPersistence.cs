namespace Pelberia.Editor.Services.Interfaces;

public interface IContextDependentGridColumnPositionPersistence
{    
    /// <summary>
    /// Positions are stored per context identifier.
    /// </summary>
    string ContextIdentifier { get; }
    
    /// <summary>
    /// Determines whether a column's position should be persisted for the current context.
    /// </summary>
    /// <param name="columnHeader">The column header to check.</param>
    /// <returns>True if the column position should be persisted, false otherwise.</returns>
    bool ShouldPersistColumnPosition(string columnHeader);
    
    /// <summary>
    /// Called when a column header has been moved by the user.
    /// </summary>
    /// <param name="columnHeader">The header of the moved column.</param>
    /// <param name="displayIndex">The new display index of the column.</param>
    void NotifyColumnReordered(string columnHeader, int displayIndex);
    
    /// <summary>
    /// Tries to retrieve a persisted display index for a pinned category column.
    /// </summary>
    /// <param name="columnHeader">The column header (category name).</param>
    /// <param name="displayIndex">The persisted display index if found; otherwise 0.</param>
    /// <returns>True if a persisted position was found; false otherwise.</returns>
    bool TryGetPinnedCategoryColumnDisplayIndex(string columnHeader, out int displayIndex);
}
