using System;
using System.Reactive;
using System.Threading.Tasks;

namespace Pelberia.Editor.ViewModel.Interfaces
{
    /// <summary>
    /// Service to keep track of media copy on caching drive for each edit
    /// </summary>
    public interface IEditLevelSyncService
    {
        /// <summary>
        /// Progress is reported as a nullable percentage per edit, and a separate stream signals
        /// any status change.
        /// </summary>
        void MarkAsPending(string editId);
        Task ScheduleEditSyncProcess(string editId);
        void CancelEditSyncProcess(string editId);
        IObservable<int?> GetEditSyncProgressObservable(string editId);

        IObservable<Unit> EditSyncStatusChangedObservable { get; }
    }
}
