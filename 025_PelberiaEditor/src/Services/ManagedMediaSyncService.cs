/*
 * Routes media sync jobs to separate limited-concurrency schedulers according to job type, and
 * fills the provider list from a factory the first time the service starts. GetScheduler gives
 * each job family its own cap. Start registers providers under a lock and then hands off to the
 * base start.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Client.Media;
using Pelberia.Client.Media.Interfaces;
using Pelberia.Client.Media.Services;
using Pelberia.Data.Web;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Infrastructure.Services.HyperStore.Syncing;

namespace Pelberia.Editor.Services
{
    public class ManagedMediaSyncService : MediaSyncService
    {
        private readonly IMediaSyncProviderFactory _providerFactory;
        /// <summary>
        /// Jobs derived from AssetMediaSyncJob or OnlineMediaSyncJob share this pool, with at most
        /// three running at once.
        /// </summary>
        private MediaSyncScheduler OnlineMediaScheduler { get; } = new LimitedConcurrencyLevelMediaSyncScheduler(3);
        private MediaSyncScheduler Mp4IngestionJobScheduler { get; } = new LimitedConcurrencyLevelMediaSyncScheduler(2);
        private MediaSyncScheduler UploadHyperMediaScheduler { get; } = new LimitedConcurrencyLevelMediaSyncScheduler(2);
        private MediaSyncScheduler DownloadHyperMediaScheduler { get; } = new LimitedConcurrencyLevelMediaSyncScheduler(2);
        /// <summary>
        /// A cap of one means import conversions run one at a time.
        /// </summary>
        private MediaSyncScheduler ConversionJobScheduler { get; } = new LimitedConcurrencyLevelMediaSyncScheduler(1);

        /// <summary>
        /// A one-slot async lock, so concurrent Start calls check and register providers one after
        /// another.
        /// </summary>
        private readonly SemaphoreSlim _startLock = new(1, 1);

        public ManagedMediaSyncService(IMediaSyncProviderFactory providerFactory, IOnline online) : base(null, online)
        {
            _providerFactory = providerFactory;
        }

        protected override MediaSyncScheduler GetScheduler(Type jobType)
        {
            // This check matches derived types too, so subclasses of either online job type also
            // use the online pool.
            if (typeof(AssetMediaSyncJob).IsAssignableFrom(jobType) || typeof(OnlineMediaSyncJob).IsAssignableFrom(jobType))
            {
                return OnlineMediaScheduler;
            }

            // The match is on the simple type name only: namespaces are ignored, and subclasses of
            // these jobs fall through to the base scheduler.
            switch (jobType.Name)
            {
                case "Mp4IngestionJob":
                case "LocalCaptureIngestionJob":
                    return  Mp4IngestionJobScheduler;
                case "UploadLiveAssetJob":
                case "UploadHyperMediaSyncJob":
                    return UploadHyperMediaScheduler;
                case "DownloadHyperMediaSyncJob":
                    return DownloadHyperMediaScheduler;

                case "ImportConversionJob":
                    return ConversionJobScheduler;
                default:
                    return base.GetScheduler(jobType);
            }
        }

        public override async Task Start()
        {
            await _startLock.WaitAsync();
            try
            {
                // Providers are registered only while none exist, so repeated Start calls do not
                // add them again.
                if (!SyncProviders.Any())
                {
                    var providers = _providerFactory.GetProviders();

                    // A null result from the factory leaves the provider list empty.
                    providers?.ToList().ForEach(p => RegisterProvider(p));
                }
            }
            finally
            {
                _startLock.Release();
            }

            // The lock is released before this call, so only provider registration is serialized.
            await base.Start();
        }
    }
}
