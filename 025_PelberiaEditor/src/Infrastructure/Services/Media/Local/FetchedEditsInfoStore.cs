/*
 * Keeps a saved list of edit ids already fetched, built on the base edits store's EditsInfo,
 * LockObject and Save. On init it replaces the list with the id of every edit the data provider
 * returns, after waiting for this constructor to finish. Later calls merge more ids in under the
 * lock and save after each change.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using Pelberia.Data;
using Pelberia.Data.Queries;
using Pelberia.Data.Storage;
using LanvaLix.Editor;

// ReSharper disable InconsistentlySynchronizedField

namespace Pelberia.Editor.Infrastructure.Services.Media.Local {
    public class FetchedEditsInfoStore : EditsInfoStoreBase<FetchedEditsInfo> {
        private readonly IDataProvider _dataProvider;
        // Field initializers run before the base constructor, which already starts the load.
        private readonly TaskCompletionSource _constructed = new(TaskCreationOptions.RunContinuationsAsynchronously);

        public FetchedEditsInfoStore(IStorageManager storageManager, IUserContext userContext, IDataProvider dataProvider) : base(storageManager, userContext) {
            _dataProvider = dataProvider;
            // Completing here lets OnInit go on, and RunContinuationsAsynchronously keeps that
            // continuation from running inline inside this constructor.
            _constructed.SetResult();
        }

        protected override string FileExtension => "FetchedEdits";

        protected override async Task OnInit() {
            await _constructed.Task;
            var edits = await _dataProvider.Edits.GetAll();
            
            EditsInfo.FetchedEditIds = edits.Select(e=>e.Data.Id).ToArray();
            Save();
        }

        public string[] GetFetchedEdits() {
            lock (LockObject) {
                // Returns the stored array itself, or an empty one when nothing is loaded.
                return EditsInfo?.FetchedEditIds ?? Array.Empty<string>();
            }
        }

        public virtual void AddFetchedEdits(string[] editIds) {
            lock (LockObject) {
                EditsInfo ??= new FetchedEditsInfo();
                EditsInfo.FetchedEditIds ??= Array.Empty<string>();
                // Union keeps first-seen order: stored [a, b] plus [b, c] gives [a, b, c].
                EditsInfo.FetchedEditIds = EditsInfo.FetchedEditIds.Union(editIds).Distinct().ToArray();

                Save();
            }
        }
    }

    public class FetchedEditsInfo {
        public string[] FetchedEditIds { get; set; } = [];
    }
}
