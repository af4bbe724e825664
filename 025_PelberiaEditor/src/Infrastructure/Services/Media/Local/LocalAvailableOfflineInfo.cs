/*
 * Saves which edits are marked available offline, each with its last sync time, state and media
 * patterns, on top of the base edits store. Reads and writes take LockObject, and every change is
 * saved at once. Upsert replaces entries by EditId and remove drops them. Pruning first waits for
 * this constructor so the data provider is set, then keeps only entries whose edit still exists in
 * local data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using Pelberia.Data;
using Pelberia.Data.Queries;
using Pelberia.Data.Storage;
using LanvaLix.Editor;

// ReSharper disable InconsistentlySynchronizedField

namespace Pelberia.Editor.Infrastructure.Services.Media.Local {
    public class LocalAvailableOfflineInfoStore : EditsInfoStoreBase<LocalAvailableOfflineInfo> {
        private readonly IDataProvider _dataProvider;
        // Field initializers run before the base constructor, which already starts the load.
        private readonly TaskCompletionSource _constructed = new(TaskCreationOptions.RunContinuationsAsynchronously);
 
        public LocalAvailableOfflineInfoStore
        (
            IStorageManager storageManager, 
            IUserContext userContext,
            IDataProvider dataProvider) :
            base(storageManager, userContext)
        {
            _dataProvider = dataProvider;
            // Releases PruneEdits, which may already be waiting on this task.
            _constructed.SetResult();
        }

        protected override string FileExtension => "LocalAvailableOffline";

        public virtual EditAvailableOfflineInfo[] GetAvailableOfflineEdits() {
            lock (LockObject) {
                return EditsInfo?.AvailableOffline ?? Array.Empty<EditAvailableOfflineInfo>();
            }
        }

        public virtual void UpsertAvailableOfflineEdits(EditAvailableOfflineInfo[] editsStates) {
            lock (LockObject) {
                // Stored [x1, y1] upserted with [x2] gives [y1, x2]: entries with matching ids are
                // dropped first, then the incoming ones are appended. Union and Distinct compare
                // these objects by reference, so two incoming entries with one EditId both remain.
                var editIds = new HashSet<string>(editsStates.Select(e => e.EditId));
                
                EditsInfo ??= new LocalAvailableOfflineInfo();
                EditsInfo.AvailableOffline ??= Array.Empty<EditAvailableOfflineInfo>();
                EditsInfo.AvailableOffline = EditsInfo.AvailableOffline.Where(e => !editIds.Contains(e.EditId)).Union(editsStates).Distinct().ToArray();

                Save();
            }
        }

        public virtual void RemoveAvailableOfflineEdits(string[] editIds) {
            lock (LockObject) {
                EditsInfo ??= new LocalAvailableOfflineInfo();
                EditsInfo.AvailableOffline ??= Array.Empty<EditAvailableOfflineInfo>();
                // Ids that are not present are ignored; an empty array changes nothing but still
                // saves.
                EditsInfo.AvailableOffline = EditsInfo.AvailableOffline.Where(e => !editIds.Contains(e.EditId)).ToArray();

                Save();
            }
        }
        
        protected override async Task PruneEdits() {
            await _constructed.Task;
            var edits = await _dataProvider.Edits.Local.GetAll();
            var editIds = new HashSet<string>(edits.Select(e => e.Data.Id));
            
            lock (LockObject) {
                // An empty local edit list skips pruning rather than clearing every entry.
                if (editIds.Any() && EditsInfo.AvailableOffline != null) {
                    EditsInfo.AvailableOffline = EditsInfo.AvailableOffline.Where(e => editIds.Contains(e.EditId)).ToArray();
                    Save();
                }
            }
        }
    }

    public class LocalAvailableOfflineInfo {
        public EditAvailableOfflineInfo[] AvailableOffline { get; set; }
    }

    public class EditAvailableOfflineInfo {
        public string EditId { get; set; }
        public DateTime? LastSyncDateTime { get; set; }
        public EditAvailableOfflineState State { get; set; }
        public string[] MediaPatterns { get; set; }
    }
}
