/*
 * A generic row base for playable content that tracks media sync: download progress, job state,
 * error text and cancel reason. Each setter queues its change notification on the dispatcher with
 * BeginInvoke instead of raising it inline. A progress change to 100 or more calls the
 * OnDownloadComplete hook. CopySyncState and ResetSyncState move a finished sync to another row or
 * clear a row back to its start state.
 */
using Pelberia.Client.Media;
using Pelberia.Data;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.ViewModel.Panels
{
    public abstract class MediaSyncRowBaseViewModel<TModel> : RowBaseViewModel<TModel>, ISyncableContent
        where TModel : class
    {
        private readonly IDispatcher _dispatcher;

        int _downloadProgress;
        MediaSyncJobState _mediaSyncState;
        string _mediaSyncError;
        string _mediaSyncCancelReasoning;

        public abstract IPlaybackContent Content { get; }

        public int DownloadProgress
        {
            get => _downloadProgress;
            set
            {
                if (_downloadProgress != value)
                {
                    _downloadProgress = value;
                    _dispatcher.BeginInvoke(() => RaisePropertyChanged(nameof(DownloadProgress)));
                    // Runs on the caller's thread after the notification is queued; every change
                    // to a value of at least 100 calls it, e.g. 99→100, while 100→100 does not.
                    if (_downloadProgress >= 100)
                    {
                        OnDownloadComplete();
                    }
                }
            }
        }

        public MediaSyncJobState MediaSyncState
        {
            get => _mediaSyncState;
            set
            {
                if (_mediaSyncState != value)
                {
                    _mediaSyncState = value;
                    _dispatcher.BeginInvoke(() => RaisePropertyChanged(nameof(MediaSyncState)));
                }
            }
        }

        public string MediaSyncError
        {
            get => _mediaSyncError;
            set
            {
                // There is no equality check here, so every assignment queues a notification, even
                // with the same text.
                _mediaSyncError = value;
                _dispatcher.BeginInvoke(() => RaisePropertyChanged(nameof(MediaSyncError)));
            }
        }

        public string MediaSyncCancelReasoning
        {
            get => _mediaSyncCancelReasoning;
            set
            {
                _mediaSyncCancelReasoning = value;
                _dispatcher.BeginInvoke(() => RaisePropertyChanged(nameof(MediaSyncCancelReasoning)));
            }
        }

        /// <summary>
        /// Uses the same threshold as OnDownloadComplete, e.g. 100 counts as local.
        /// </summary>
        public bool HasLocalInstance => DownloadProgress >= 100;

        /// <summary>
        /// Null unless the model implements IModelState, in which case it is its TransientId as
        /// text.
        /// </summary>
        public virtual string SyncId => (Model as IModelState)?.TransientId.ToString();

        int _shuffleOrder;

        public int ShuffleOrder
        {
            get => _shuffleOrder;
            set => Set(ref _shuffleOrder, value);
        }

        protected MediaSyncRowBaseViewModel(TModel model, IDispatcher dispatcher) : base(model)
        {
            _dispatcher = dispatcher;
        }

        public override int GetHashCode()
        {
            // Hashes SyncId, else Id, else returns 0 when both are null.
            return SyncId?.GetHashCode() ?? Id?.GetHashCode() ?? 0;
        }

        protected virtual void OnDownloadComplete() { }

        protected void CopySyncState(MediaSyncRowBaseViewModel<TModel> newRow)
        {
            // Only a finished sync is carried over; otherwise the new row keeps its own state.
            // Copying a progress of 100 or more can fire the new row's OnDownloadComplete.
            if (MediaSyncState == MediaSyncJobState.Done)
            {
                newRow.MediaSyncState = MediaSyncState;
                newRow.DownloadProgress = DownloadProgress;
            }
        }

        protected static void ResetSyncState(MediaSyncRowBaseViewModel<TModel> row)
        {
            row.MediaSyncState = MediaSyncJobState.Unknown;
            // Setting progress to 0 does not reach the 100 threshold, so the completion hook is
            // not called.
            row.DownloadProgress = 0;
        }
    }
}
