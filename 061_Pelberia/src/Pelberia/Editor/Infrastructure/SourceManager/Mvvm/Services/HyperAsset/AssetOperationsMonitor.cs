/*
 * Tracks running media sync jobs and turns their lifecycle into one observable processing state
 * plus completion, error and processed-job notifications. Add and Remove do not touch the job
 * cache directly; they push actions onto _processor, and the subscription made in the constructor
 * invokes them. When a job is added, two subscriptions on its IsRunning stream are stored in the
 * job's CleanUp list. The first updates the shared state each time the job starts. The second
 * reacts to the first stop, announces a completed job and queues its removal. On removal the state
 * is recomputed from the error text, the final job state and the jobs still cached.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using DynamicData;
using Serilog;
using Pelberia.Client.Media;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;
using Pelberia.SourceManager.VMS.Services.Jobs;
using System;
using System.Reactive.Linq;
using System.Reactive;
using ReactiveUI;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.HyperAsset;

public class AssetOperationsMonitor : IAssetOperationsMonitor
{
	private readonly SourceList<string> _events = new SourceList<string>();
	/// <summary>
	/// Keyed by job Id, which AddImpl uses to reject a job that is already registered and
	/// RemoveImpl uses to find the entry to drop.
	/// </summary>
	private readonly SourceCache<AssetJobData, Guid> _jobs = new SourceCache<AssetJobData, Guid>(d => d.Job.Id);
	private readonly Subject<Action> _processor = new Subject<Action>();
	/// <summary>
	/// Starts as None; AddImpl reads its current value to decide the next state, so late
	/// subscribers always see the latest state.
	/// </summary>
	private readonly BehaviorSubject<AssetProcessingState> _subject = new BehaviorSubject<AssetProcessingState>(AssetProcessingState.None);
	private readonly BehaviorSubject<string> _subjectError = new BehaviorSubject<string>(null);
	private readonly Subject<MediaSyncJob> _subjectProcessedJobs = new Subject<MediaSyncJob>();
	private readonly IDisposable _sub;
	private readonly Subject<string> _completedSubject = new Subject<string>();

	public IObservableList<string> Events => _events;

	public IObservable<AssetProcessingState> AssetProcessingStateObservable => _subject.AsObservable();
	public IObservable<string> AssetProcessingCompletedObservable => _completedSubject.AsObservable();

	public IObservable<IChangeSet<AssetJobData, Guid>> ConnectJobs() => _jobs.Connect();

	public IObservable<int> JobsCount => _jobs.CountChanged;

	public IObservable<string> AssetProcessingErrorObservable => _subjectError.AsObservable();

	public AssetOperationsMonitor()
	{
		// Each action pushed by Add or Remove is invoked here.
		_sub = _processor.SubscribeOn(RxApp.TaskpoolScheduler).Subscribe(a => a());
	}

	public MediaSyncJob[] GetJobs() => _jobs.Items.Select(jd => jd.Job).ToArray();

	public IObservable<MediaSyncJob> ProcessedJobsObservable => _subjectProcessedJobs.AsObservable();

	public void RegisterJob(MediaSyncJob job) => Add(job);

	public void ClearEvents() => _events.Clear();

	/// <summary>
	/// Replaces the whole list: existing entries are cleared before the new ones are added.
	/// </summary>
	public void LoadEvents(IEnumerable<string> events)
	{
		_events.Clear();
		_events.AddRange(events);
	}

	public void NotifyEventAdded(string message) => _events.Add(message);

	public void Add(MediaSyncJob job) => _processor.OnNext(() => AddImpl(job));

	public void AddImpl(MediaSyncJob job)
	{
		// A repeated registration of the same Id is ignored, so no second pair of subscriptions is
		// created.
		if (_jobs.Lookup(job.Id).HasValue) return;

		Log.Logger.Information($"Registered {job.Description} job");

		var jobData = new AssetJobData(job);

		_jobs.AddOrUpdate(jobData);

		// Fires every time the job reports that it is running, not just once.
		var d = jobData.ReactiveJob.IsRunning
		            .Where(r => r)
		            .SubscribeOn(RxApp.TaskpoolScheduler)
		            .Subscribe(r =>
		                       {

			                       var processingState = _subject.Value;
			                       // From an idle or error state, the running job's type picks the
			                       // state. For example, from None an UploadHyperMediaSyncJob
			                       // gives Uploading. Unlisted job types leave the state
			                       // unchanged.
			                       if (processingState == AssetProcessingState.None || processingState == AssetProcessingState.Error)
			                       {
				                       processingState = job switch
				                                         {
					                                         Mp4IngestionJob               => AssetProcessingState.Importing,
					                                         LocalCaptureIngestionJob      => AssetProcessingState.Importing,
					                                         UploadLiveAssetJob            => AssetProcessingState.Uploading,
					                                         UploadHyperMediaSyncJob       => AssetProcessingState.Uploading,
					                                         DownloadHyperMediaSyncJob     => AssetProcessingState.Downloading,
					                                         _                             => processingState,
				                                         };
			                       }
			                       else if (processingState == AssetProcessingState.Uploading || processingState == AssetProcessingState.Downloading)
			                       {
				                       // While uploading or downloading, only an ingestion job can
				                       // move the state, to Importing. For example, an
				                       // Mp4IngestionJob starting during Uploading gives
				                       // Importing, while a download starting during Uploading
				                       // leaves it Uploading.
				                       processingState = job switch
				                                         {
					                                         Mp4IngestionJob               => AssetProcessingState.Importing,
					                                         LocalCaptureIngestionJob      => AssetProcessingState.Importing,
					                                         _                             => processingState,
				                                         };
			                       }

			                       // Publishes even when the state is unchanged.
			                       _subject.OnNext(processingState);
		                       });
		jobData.CleanUp.Add(d);

		// Take(1) makes this run only on the first stop after registration.
		d = jobData.ReactiveJob.IsRunning
		           .Where(r => !r)
		           .Take(1)
		           .SubscribeOn(RxApp.TaskpoolScheduler)
		           .Subscribe(r =>
		                      {
			                      // The completion message is sent only for the Completed state;
			                      // canceled or failed jobs are still removed below.
			                      if (jobData.ReactiveJob.Job.State == MediaSyncJobState.Completed )
			                      {
				                      var s = string.Empty;
				                      var j = jobData.ReactiveJob.Job;
				                      // Maps the job type to a label, so a finished
				                      // DownloadHyperMediaSyncJob produces "Download completed".
				                      s = j switch
				                          {
					                          LocalCaptureIngestionJob       => "Capture",
					                          ImportConversionJob            => "Import",
					                          Mp4IngestionJob                => "Import",
					                          UploadLiveAssetJob             => "Live Upload",
					                          UploadHyperMediaSyncJob        => "Upload",
					                          DownloadHyperMediaSyncJob      => "Download",  
					                          _                              => s 
				                          };
				                        
				                      
				                      _completedSubject.OnNext($"{s} completed");
			                      }

			                      Remove(job);
		                      });
		jobData.CleanUp.Add(d);
	}

	/// <summary>
	/// Queued like Add, so a removal requested by the stop handler goes through the same processor.
	/// </summary>
	public void Remove(MediaSyncJob job) => _processor.OnNext(() => RemoveImpl(job));

	private void RemoveImpl(MediaSyncJob job)
	{
		var jobData = _jobs.Lookup(job.Id);
		// Removing an unknown or already removed job returns before the try block, so no
		// processed-job notification is sent.
		if (!jobData.HasValue) return;

		_jobs.Remove(jobData.Value);
		jobData.Value.Dispose();

		try
		{
			// An error text takes priority: it is published and the state becomes Error even if
			// other jobs are still cached.
			if (!string.IsNullOrEmpty(job.Error))
			{
				_subjectError.OnNext(job.Error);
				_subject.OnNext(AssetProcessingState.Error);
				return;
			}

			// A canceled or failed job sets Error only when it was the last job. With jobs
			// remaining, execution falls through and the state is taken from them.
			if (job.State == MediaSyncJobState.Canceled ||
			    job.State == MediaSyncJobState.Failed)
			{
				if (_jobs.Count == 0)
				{
					_subject.OnNext(AssetProcessingState.Error);
					return;
				}
			}

			if (_jobs.Count == 0)
			{
				_subject.OnNext(AssetProcessingState.None);
				return;
			}

			// The state comes from the first remaining job only. An ingestion job there gives
			// None, because it matches no listed type.
			var d = _jobs.Items.FirstOrDefault();
			if (d != null)
			{
				var processingState = AssetProcessingState.None;
				processingState = d.Job switch
				                  {
					                  UploadLiveAssetJob      => AssetProcessingState.Uploading,
					                  UploadHyperMediaSyncJob => AssetProcessingState.Uploading,
					                  DownloadHyperMediaSyncJob => AssetProcessingState.Downloading,
					                  _                       => processingState,
								  };
				_subject.OnNext(processingState);
			}
		}
		finally
		{
			// Runs on every path past the lookup, including the early returns above.
			_subjectProcessedJobs.OnNext(job);
		}
	}
}
