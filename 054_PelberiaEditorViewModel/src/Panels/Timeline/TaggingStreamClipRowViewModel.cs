/*
 * Stream clip rows used while tagging, in two kinds. The manual row's end is moved by the tagger.
 * It counts as live while the tagging commander reports tagging in progress for its requester id.
 * It raises an IsLive change on each status event for that requester. SetEndPosition clamps the
 * end to the minimum cut duration, sets EndTime on the dispatcher, and on commit writes StartOut
 * and locks positioning. The auto row hands end positioning to AutoPositionClipHandler, reports
 * neither live nor positionable, and stops the handler before base disposal.
 */
using System;
using ReactiveUI;
using System.Reactive.Linq;

using Pelberia.Client;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Infrastructure.Services.Media.Lookup;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Sport;
using Pelberia.Editor.Services.Tagging;
using Pelberia.Editor.ViewModel.Interfaces;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Panels.Timeline
{
    internal class ManualPositionStreamClipRowViewModel : StreamClipRowViewModel, ITaggingClip
    {
        public string RequesterId { get; }

        public virtual bool CanPosition
        {
            get => _canPosition;
            protected set => _canPosition = value;
        }

        /// <summary>
        /// The row is live if the base stream says so or if this requester's tagging is still
        /// running.
        /// </summary>
        public override bool IsLive => base.IsLive || TaggingCommander.IsTaggingInProgress(RequesterId);

        protected bool _canPosition = true;

        public ManualPositionStreamClipRowViewModel(CustomerClipState model,
            ISportsContent sportsData,
            ISyncJobsRegistry syncJobsRegistry,
            IDispatcher dispatcher,
            IMvvmManager mvvmManager,
            ITaggingCommander taggingCommander,
            IAppConfigurationService appConfigurationService,
            IClipTrimService clipTrimService,
            ISchedulerProvider schedulerProvider,
            string requesterId) : base(model, sportsData, syncJobsRegistry, dispatcher, mvvmManager, taggingCommander,
            appConfigurationService, clipTrimService, schedulerProvider)
        {
            RequesterId = requesterId;
            // Only events carrying this row's requester id raise the change. DisposeWith ties the
            // subscription to Disposables, so the event handler is removed when those are
            // disposed.
            Observable.FromEventPattern<TaggingStatusChangedEventArgs>(
                    h => taggingCommander.TaggingStatusChanged += h,
                    h => taggingCommander.TaggingStatusChanged -= h)
                .Where(x => x.EventArgs.RequesterId == requesterId)
                .Subscribe(x => RaisePropertyChanged(nameof(IsLive)))
                .DisposeWith(Disposables);
        }

        /// <summary>
        /// Example: StartIn 2000, position 1500 and minimum duration D set EndTime to 2000 + D.
        /// With commit true, StartOut is written as a rounded int, and Convert.ToInt32 throws above
        /// int.MaxValue. CanPosition then turns false for good.
        /// </summary>
        public void SetEndPosition(double position, bool commit)
        {
            position = ValidateEndPosition(position);
            // Runs on the dispatcher because the handler may call this from the asset stream's
            // thread.
            Dispatcher.Invoke(() => { EndTime = Convert.ToUInt64(position); });

            if (commit)
            {
                GetModel().Data.CustomerClip.Timings.StartOut = Convert.ToInt32(position);
                CanPosition = false;
            }
        }

        private double ValidateEndPosition(double position)
        {
            var startIn = GetModel().Data.CustomerClip.Timings.StartIn;
            // A position earlier than StartIn plus the minimum cut duration is raised to that sum,
            // so the cut never ends before StartIn + D.
            if (startIn + (int)Pelberia.Editor.Model.Constants.Playback.CutMinimumDuration > position)
            {
                position = startIn + (int)Pelberia.Editor.Model.Constants.Playback.CutMinimumDuration;
            }

            return position;
        }
    }

    internal class AutoPositionStreamClipRowViewModel : ManualPositionStreamClipRowViewModel
    {
        private readonly AutoPositionClipHandler _handler;

        public override bool CanPosition => false;
        /// <summary>
        /// Always false, so IsLive change events raised by the base subscription still read false
        /// here.
        /// </summary>
        public override bool IsLive => false;

        public AutoPositionStreamClipRowViewModel(CustomerClipState model,
            ISportsContent sportsData,
            ISyncJobsRegistry syncJobsRegistry,
            IDispatcher dispatcher,
            IMvvmManager mvvmManager,
            ITaggingCommander taggingCommander,
            IMediaAssetInfoService mediaAssetInfoService,
            IAppConfigurationService appConfigurationService,
            IClipTrimService clipTrimService,
            ISchedulerProvider schedulerProvider,
            string requesterId,
            UInt64 requestedEndTime)
            : base(model, sportsData, syncJobsRegistry, dispatcher, mvvmManager, taggingCommander,
                appConfigurationService, clipTrimService, schedulerProvider, requesterId)
        {
            // Passes this row as the clip whose end the handler moves. The base constructor has
            // finished, so early stream updates are safe to apply.
            _handler = new AutoPositionClipHandler(model, this, mediaAssetInfoService, requestedEndTime);
        }

        public override void Dispose()
        {
            // Stops duration updates before the base subscriptions are disposed.
            _handler.Dispose();
            base.Dispose();
        }
    }
}
