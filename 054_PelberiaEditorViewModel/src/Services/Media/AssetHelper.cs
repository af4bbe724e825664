/*
 * Tracks a set of media asset IDs and publishes through HasUnresolved whether any of them is still
 * unresolved. Each ID gets one AssetLookupJob, held in a concurrent dictionary. When a job is
 * created it subscribes to that asset's state stream. Each state update sets the job's IsResolved
 * flag and republishes the aggregate flag, and a resolved job is finished, which ends its
 * subscription. Init, AddAsset, RemoveAsset and ReplaceAssets change the set, and Resolve hands
 * the current jobs to the hyper manager service and then republishes the flag.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using Pelberia.Client.Media;
using Pelberia.Editor.Infrastructure.Services.Media.Lookup;

namespace Pelberia.Editor.ViewModel.Services.Media
{
    public  sealed class AssetHelper : IDisposable
    {
        /// <summary>
        /// Lookup handle for one asset ID; equality is by reference, so two jobs with the same ID
        /// still count as different lookups.
        /// </summary>
        public class AssetLookupJob : IAssetLookup
        {
            public AssetLookupJob()
            {
            }

            /// <inheritdoc />
            public string AssetID { get; set; }

            /// <inheritdoc />
            public CancellationToken JobFinished
            {
                get
                {
                    // After Finish the source is null, so callers get an already-cancelled token
                    // instead of touching a disposed source.
                    return _jobFinished?.Token ?? new CancellationToken(true);
                }
            }

            public void Finish()
            {
                // Cancelling before disposal signals every holder of JobFinished, including the
                // state subscription made in CreateAssetLookupJob; nulling the field makes repeat
                // calls do nothing.
                _jobFinished?.Cancel();
                _jobFinished?.Dispose();
                _jobFinished = null;
            }

            /// <inheritdoc />
            public bool IsResolved { get; set; } = true;

            /// <inheritdoc />
            bool IEquatable<IAssetLookup>.Equals(IAssetLookup other)
            {
                return ReferenceEquals(this, other);
            }

            private CancellationTokenSource _jobFinished = new CancellationTokenSource();
        }

        private readonly IHyperManagerService _hyperManagerService;
        private readonly IMediaAssetInfoService _mediaAssetInfoService;
        /// <summary>
        /// Starts false and is pushed again after every state update and every Resolve pass.
        /// </summary>
        private readonly BehaviorSubject<bool> _hasUnresolved = new BehaviorSubject<bool>(false);
       public IObservable<bool> HasUnresolved => _hasUnresolved;
        private readonly CompositeDisposable _disposables = new();

        private readonly ConcurrentDictionary<string, AssetLookupJob> _assetLookupJobs = new();

        public AssetHelper(IHyperManagerService hyperManagerService, IMediaAssetInfoService mediaAssetInfoService)
        {
            _hyperManagerService = hyperManagerService ?? throw new ArgumentNullException(nameof(hyperManagerService));
            _mediaAssetInfoService = mediaAssetInfoService ?? throw new ArgumentNullException(nameof(mediaAssetInfoService));
            _disposables.Add(_hasUnresolved);
        }

        public async Task Init(string[] assetIds)
        {
            // Null or empty input adds nothing and starts no resolve pass.
            if ((assetIds?.Length ?? 0) == 0)
            {
                return;
            }

            foreach (var assetId in assetIds)
            {
                AddAsset(assetId);
            }

            // Resolve runs on the thread pool without being awaited, so Init returns once the jobs
            // are added and a failure only reaches the log.
            Task.Run(async () => { await Resolve(); })
                .Forget(e => Log.Error(e, "Resolve failed"));
        }
        
        public void AddAsset(string assetId)
        {
            // An ID that is already tracked keeps its existing job, so a duplicate add does not
            // open a second state subscription.
            _ = _assetLookupJobs.AddOrUpdate(assetId, CreateAssetLookupJob, (key, existing) => existing);
        }

        public void RemoveAsset(string assetId)
        {
            if (_assetLookupJobs.TryRemove(assetId, out var job))
            {
                job.Finish();
            }
        }

        public async Task ReplaceAssets(string[] assetIds)
        {
            // For example, tracked {a, b} and input {b, c} removes a, adds c and leaves b's job
            // untouched.
            var current = _assetLookupJobs.Keys.ToArray();
            var toRemove = current.Except(assetIds);
            var toAdd = assetIds.Except(current);
            foreach (var id in toRemove)
            {
                RemoveAsset(id);
            }

            foreach (var id in toAdd)
            {
                AddAsset(id);
            }

            await Resolve();
        }

        public async Task Resolve()
        {
            // Snapshots the jobs so that adds or removes made during processing do not change this
            // pass.
            var toResolve = _assetLookupJobs.Values.ToList();
            if (toResolve.Any())
            {
                await _hyperManagerService.ProcessAsync(toResolve).ConfigureAwait(false);
            }


            // Runs even when nothing was processed, so an empty set reports false.
            NotifyHasUnresolved();
        }

        private AssetLookupJob CreateAssetLookupJob(string assetId)
        {
            var job = new AssetLookupJob() { AssetID = assetId };

            try
            {
                // The token overload ends the subscription when Finish cancels it. Until the first
                // state arrives IsResolved keeps its default of true, so a new job does not count
                // as unresolved.
                _mediaAssetInfoService.GetMediaAssetInfoStateObservable(job.AssetID)
                    .Subscribe(state =>
                        {

                            job.IsResolved = !state.State.Unresolved;
                            NotifyHasUnresolved();
                            if (job.IsResolved)
                            {
                                job.Finish();
                            }

                        },
                        job.JobFinished);
            }
            catch (Exception ex)
            {
                // The job is still returned and tracked, but without a subscription its flag is
                // never updated.
                Log.Logger.Error(ex, "Cannot subscribe GetMediaAssetInfoStateObservable for {AssetID}", assetId);
            }

            return job;
        }

        private void NotifyHasUnresolved()
        {
            // Dispose disposes the subject before it finishes the jobs, and state callbacks or
            // Resolve passes can still arrive afterwards, so the push must be skipped.
            if (_hasUnresolved.IsDisposed)
            {
                return;
            }

            _hasUnresolved.OnNext(_assetLookupJobs.Any(x => !x.Value.IsResolved));
        }

        public void Dispose()
        {
            _disposables.Dispose();
            foreach (var job in _assetLookupJobs.Keys.ToList())
            {
                RemoveAsset(job);
            }
        }
    }
}
