/*
 * Segmented clip row whose end can be moved while tagging. SetEndPosition keeps the end at least
 * the minimum cut duration after StartIn and applies it to EndTime on the dispatcher. With commit
 * set, it also writes the end to the model's StartOut and turns CanPosition off. RequesterId keeps
 * the id passed at construction.
 */
using System;

using Pelberia.Data;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Sport;
using Pelberia.Editor.Services.Tagging;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.ViewModel.Panels.Timeline
{
    internal class ManualPositionSegmentedClipRowViewModel : SegmentedTimelineClipViewModel, ITaggingClip
    {
        public string RequesterId { get; private set; }

        /// <summary>
        /// Starts true and becomes false after a committed SetEndPosition; subclasses may override
        /// it to always return false.
        /// </summary>
        public virtual bool CanPosition
        {
            get => _canPosition;
            protected set => _canPosition = value;
        }

        protected bool _canPosition = true;

        public ManualPositionSegmentedClipRowViewModel(CustomerClipState model,
            ISportsContent sportsData,
            IStorageLocator storageLocator,
            Pelberia.Editor.Model.Services.Interfaces.IScopeAccessProvider scopeAccess,
            ISyncJobsRegistry syncJobsRegistry,
            IDispatcher dispatcher,
            IMvvmManager mvvmManager,
            ITaggingCommander taggingCommander,
            IAppConfigurationService appConfigurationService,
            IPlaylistRowFactory playlistRowFactory,
            IClipTrimService clipTrimService,
            string requestorId)
            : base(model, sportsData, storageLocator, scopeAccess, appConfigurationService, dispatcher, mvvmManager, taggingCommander, syncJobsRegistry, playlistRowFactory, clipTrimService)
        {
            RequesterId = requestorId;
        }

        public void SetEndPosition(double position, bool commit)
        {
            position = ValidateEndPosition(position);
            // EndTime is set through Dispatcher.Invoke, because callers such as the asset duration
            // stream may run on another thread.
            Dispatcher.Invoke(() => { EndTime = Convert.ToUInt64(position); });

            if (commit)
            {
                // Convert.ToInt32 rounds the position and throws OverflowException above
                // int.MaxValue.
                GetModel().Data.CustomerClip.Timings.StartOut = Convert.ToInt32(position);
                CanPosition = false;
            }
        }

        private double ValidateEndPosition(double position)
        {
            var startIn = GetModel().Data.CustomerClip.Timings.StartIn;
            // Example with minimum duration D: if StartIn is 5000 and position 5000, the end
            // becomes 5000 + D. A position past 5000 + D is kept as it is.
            if (startIn + (int)Pelberia.Editor.Model.Constants.Playback.CutMinimumDuration > position)
            {
                position = startIn + (int)Pelberia.Editor.Model.Constants.Playback.CutMinimumDuration;
            }

            return position;
        }
    }
}
