using System.Collections.Generic;
namespace Pelberia.Editor.ViewModel.Services.TempEditAutoSaving
{
    /// <summary>
    /// Read-only view of the registry, kept separate so consumers that only query dirty state
    /// cannot change it.
    /// </summary>
    public interface IRegistryQuery
    {
        /// <summary>
        /// Takes the edit id string, not the transient Guid.
        /// </summary>
        bool IsRegistered(string id);
        /// <summary>
        /// Returns titles of dirty edits. If <paramref name="editIds"/> is supplied, filters to those ids;
        /// otherwise returns titles of all dirty registry entries.
        /// </summary>
        IReadOnlyList<string> GetDirtyEditTitles(IEnumerable<string>? editIds = null);
    }
}
