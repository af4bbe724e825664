/*
 * Schedules and cancels edit-level sync by edit id. Exposes progress as a value and an observable,
 * streams sync results, and fetches edits and clips in bulk.
 */
using System;
using System.Threading.Tasks;

namespace Pelberia.Editor.Infrastructure.Services.Media.Local
{
    public interface IEditLevelSyncService
    {
        Task ScheduleEditSyncProcess(string editId);
        void CancelEditSyncProcess(string editId);

        /// <summary>
        /// Nullable int, so an absent progress is distinct from zero.
        /// </summary>
        int? GetEditSyncProgress(string editId);
        IObservable<int?> GetEditSyncProgressObservable(string editId);

        IObservable<EditLevelSyncResult> GetEditSyncResultObservable(string editId);

        Task FetchEditsAndClips(string[] editIds);
    }
}
