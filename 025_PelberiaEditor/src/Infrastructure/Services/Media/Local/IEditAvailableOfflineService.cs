/*
 * Tracks the offline availability of edits through four states. Operations start the service, set
 * or reset edit id arrays, look up or observe the state of one edit, stream batches of changes,
 * and list the media patterns that offline availability covers.
 */
using System;
using System.Threading.Tasks;

namespace Pelberia.Editor.Infrastructure.Services.Media.Local
{
    public enum EditAvailableOfflineState
    {
        /// <summary>
        /// First member, so an uninitialized state value reads as NotAvailableOffline.
        /// </summary>
        NotAvailableOffline,
        Pending,
        Failed,
        Synced
    }

    /// <summary>
    /// Extends IDisposable, so the owner disposes it when done.
    /// </summary>
    public interface IEditAvailableOfflineService : IDisposable
    {
        void Start();
        Task SetAvailableOffline(string[] editIds);
        /// <summary>
        /// Reset runs synchronously while SetAvailableOffline returns a Task.
        /// </summary>
        void ResetAvailableOffline(string[] editIds);

        EditAvailableOfflineState GetEditAvailableOfflineState(string editId);
        IObservable<EditAvailableOfflineState> GetEditAvailableOfflineStateObservable(string editId);
        IObservable<EditAvailableOfflineState[]> EditAvailableOfflineStateChangedObservable { get; }
        string[] GetAvailableOfflineMediaPatterns();
    }
}
