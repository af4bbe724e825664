using System.Threading.Tasks;

namespace Pelberia.Editor.ViewModel.Services.TempEditAutoSaving
{
    /// <summary>
    /// Registry of auto-saved temporary edits, keyed by a transient Guid per open edit and by an
    /// edit id string once one is set.
    /// </summary>
    public interface IAutoSavedEditRegistry : IRegistryQuery
    {
        /// <summary>
        /// When false, callers are not expected to register edits for auto-save.
        /// </summary>
        bool AutoSaveEnabled { get; }

        /// <summary>
        /// Inicia el proceso de registro del edit.  Retorna true, si el registro se completó exitosamente.
        /// </summary>
        Task<bool> Register(System.Guid transientId, System.Func<Task<string>> save);

        /// <summary>
        /// Remove entry from registry.
        /// Return unchanged.
        /// </summary>
        /// <returns>True -> removed completely.
        /// False -> Noop condition.
        /// Null -> user cancel task.</returns>
        Task<bool?> Unregister(System.Guid transientId, System.Func<Task<int?>?> confirm, System.Func<string, Task>? delete);

        /// <summary>
        /// Must be registered.
        /// !!! Should be called within editor thread.
        /// </summary>
        bool SetDirty(System.Guid transientId, string id, string? title = null);

        /// <summary>
        /// !!! Should be called within editor thread.
        /// Use just before save.
        /// </summary>
        bool SavingIdCheckPoint(System.Guid transientId, string id);

        /// <summary>
        /// Use just after save.  A posible scenario is that an edit has several models in it,
        /// and the user only wants to save one, so all must be treated as saved, but only one model
        /// will be saved an the edit is updated.
        /// Should be called within saving context, in order to promise it will be called once.   
        /// </summary>
        bool TreatAsSaved(string id);

        /// <summary>
        /// Holds one answer to the unsaved-edit prompt so a batch close can reuse it instead of
        /// asking again for each edit; clear it once the batch ends.
        /// </summary>
        void SetCommonConfirmResult(int result);
        /// <summary>
        /// Returns false when no common answer has been stored since the last clear.
        /// </summary>
        bool TryGetCommonConfirmResult(out int result);
        void ClearCommonConfirmResult();
    }
}
