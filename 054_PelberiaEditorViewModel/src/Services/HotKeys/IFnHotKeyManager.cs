using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Services.HotKeys;

namespace Pelberia.Editor.ViewModel.Services.HotKeys
{
    /// <summary>
    /// Assigns F-key hotkeys to edits, both manually and automatically from a shared pool.
    /// </summary>
    public interface IFnHotKeyManager : IFnHotKeyQuery
    {
        /// <summary>
        /// Tries to assign the given hotkey to a given edit.
        /// </summary>
        void SetManualHotKey(ActionKeys key, string customerEditId);

        /// <summary>
        /// Tries to set the next hotkey from the list for a given edit if edit does not already have one.
        /// </summary>
        /// <returns>Whether or not a hotkey was set</returns>
        (bool, ActionKeys) TrySetNextAutomaticHotKey(string customerEditId);

        /// <summary>
        /// Removes a hotkey from a given edit and adds it back to the hotkey pool
        /// </summary>
        void RemoveHotKey(string customerEditId);

        /// <summary>
        /// Removes all hotkeys and removes it back to the hotkey pool.
        /// </summary>
        void RemoveAllHotKeys();

        /// <summary>
        /// Tries to remove an automatically assigned hotkey and returns it back to the pool
        /// </summary>
        /// <returns>True if an automatically assigned hotkey was found and was removed - meaning hotkey was automatically assigned</returns>
        bool TryRemoveAutomaticHotKey(string customerEditId);

        /// <summary>
        /// Sets an edit hotkey to its last manual hotkey.
        /// </summary>
        void RestoreManualHotKey(string customerEditId);

        /// <summary>
        /// Clears all hotkeys. Manual and Automatic.
        /// </summary>
        void Reset();

        /// <summary>
        /// Gets the state of all the hotkey assignments.
        /// </summary>
        IEnumerable<EditHotKeyAssignment> GetHotKeyAssignmentStates();

        /// <summary>
        /// Returns the observable used to give returns of ActionKeysAssignments.
        /// </summary>
        IObservable<DynamicData.IChangeSet<ActionKeysAssignment, string>> Connect();

        /// <summary>
        /// Gets the hotkey assigned to a given edit.
        /// </summary>
        ActionKeys GetHotKey(string customerEditId);

        /// <summary>
        /// The hotkeys that can be assigned to edits.
        /// </summary>
        IEnumerable<ActionKeys> ValidHotKeys { get; }

        /// <summary>
        /// Gets the automatically assigned hotkeys.
        /// </summary>
        IEnumerable<ActionKeysAssignment> GetAutomaticHotKeyAssignments();

        /// <summary>
        /// Tries to restore the given automatic hotkey assignments.
        /// </summary>
        void TryRestoreAutomaticHotKeyAssignments(IEnumerable<ActionKeysAssignment> assignments);
    }
}
