/*
 * Per-asset tracking of media sync jobs and their outcomes. Jobs are registered and listed, while
 * processing state, errors and completions arrive as observables. A log of event messages can be
 * cleared, bulk-loaded or appended to.
 */
using Pelberia.Client.Media;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DynamicData;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services
{
    /// <summary>
    /// Provides assets operation monitoring features, for example registering given job
    /// object, monitoring events, monitoring processed jobs.
    /// </summary>
    public interface IAssetOperationsMonitor
    {
        /// <summary>
        /// The message log is an observable list, so views can bind to its changes.
        /// </summary>
        IObservableList<string> Events { get; }

        void RegisterJob(MediaSyncJob job);
        MediaSyncJob[] GetJobs();

        IObservable<MediaSyncJob> ProcessedJobsObservable { get; }

        IObservable<AssetProcessingState> AssetProcessingStateObservable { get; }

        IObservable<string> AssetProcessingErrorObservable { get; }

        IObservable<string> AssetProcessingCompletedObservable { get; }

        /// <summary>
        /// Jobs arrive as DynamicData change sets keyed by Guid; JobsCount is a separate int
        /// stream.
        /// </summary>
        IObservable<IChangeSet<AssetJobData, Guid>> ConnectJobs();
        IObservable<int> JobsCount { get; }
        void ClearEvents();

        void LoadEvents(IEnumerable<string> events);
        void NotifyEventAdded(string message);
    }
}
