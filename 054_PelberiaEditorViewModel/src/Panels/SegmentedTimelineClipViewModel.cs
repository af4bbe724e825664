/*
 * Wraps a customer clip that plays from a segment of a longer media source and translates its
 * times between absolute source time and segment-relative time. The translation applies only when
 * the segment source uses absolute timings and the clip has no angles. GetTimeInternal subtracts
 * the segment start for values going out to playback and trimming. GetOriginalTime adds it back
 * for trimming values coming in. Cloning keeps the segment binding. Cloning for custom edit
 * instead builds a free-standing row with fresh ids and schedules a sync job for this clip.
 */
using Pelberia.Data;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Sport;
using Pelberia.Editor.Services.Tagging;
using Pelberia.Editor.ViewModel.Interfaces;
using LanvaLix;
using LanvaLix.Editor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Pelberia.Editor.ViewModel.Panels
{
    public class SegmentedTimelineClipViewModel : SegmentedClipViewModel, ITimelineClipViewModel
	{
        protected ISyncJobsRegistry SyncJobsRegistry { get; }
        protected IPlaylistRowFactory PlaylistRowFactory { get; }
        public override MediaContentType ContentType => MediaContentType.SegmentMedia;
		public ISegmentMediaSource SegmentVideo { get; private set; }
		public int SegmentOrder { get; private set; }
        /// <summary>
        /// A clip counts as a user clip when its data has no angles, including when Angles is null;
        /// only clips with at least one angle get segment time translation.
        /// </summary>
        protected override bool IsUserClip
        {
            get
            {
                if (this.Model.Data.Angles?.Any() ?? false)
                {
                    return false;
                }
                return true;
            }
        }

		public SegmentedTimelineClipViewModel(CustomerClipState model,
			ISportsContent sportsData,
			IStorageLocator storageLocator,
			IScopeAccessProvider scopeAccess,
			IAppConfigurationService appConfigurationService,
			IDispatcher dispatcher,
			IMvvmManager mvvmManager,
			ITaggingCommander taggingCommander,
			ISyncJobsRegistry syncJobsRegistry,
			IPlaylistRowFactory playlistRowFactory,
            IClipTrimService clipTrimService)
			: base(model, sportsData, storageLocator, scopeAccess, appConfigurationService, dispatcher, mvvmManager, taggingCommander, clipTrimService)
		{
            SyncJobsRegistry = syncJobsRegistry ?? throw new ArgumentNullException(nameof(syncJobsRegistry));
            PlaylistRowFactory = playlistRowFactory ?? throw new ArgumentNullException(nameof(playlistRowFactory));

            // Takes the segment source from the model's media source; stays null when that source
            // is not segment media, which turns off every time translation below.
            SegmentVideo = GetMediaSource() as ISegmentMediaSource;
		}

        /// <summary>
        /// Replaces the segment binding after construction; later time conversions use the new
        /// source's SegmentStartTime.
        /// </summary>
        public void SetSegmentSource(ISegmentMediaSource segmentSource, int segmentOrder)
        {
            SegmentVideo = segmentSource;
            SegmentOrder = segmentOrder;
        }

		public ulong GetSegmentOffsetTime()
		{
			// Falls back to 0 when no segment source is attached.
			return this.SegmentVideo?.SequenceStartTime ?? 0;
		}

        public override ulong GetPlaybackRangeStartTime()
        {
            // Only direct streaming exposes a playback range; every other mode reports 0, and so
            // does a missing StartTime or EndTime.
            switch (this.MediaMode)
            {
                case StreamPlaybackMode.DirectStream:
                    return this.GetTimeInternal(StartTime ?? 0);
                default:
                    return 0;
            }
        }

        public override ulong GetPlaybackRangeEndTime()
        {
            switch (this.MediaMode)
            {
                case StreamPlaybackMode.DirectStream:
                    return this.GetTimeInternal(EndTime ?? 0);
                default:
                    return 0;
            }
        }

        public override ulong GetPlaybackStartTime()
        {
            return this.GetTimeInternal(base.GetPlaybackStartTime());
        }

		public override ulong GetPlaybackEndTime()
        {
			return this.GetTimeInternal(base.GetPlaybackEndTime());
		}

        /// <summary>
        /// In direct-stream mode this returns the Cut range from StartTime and EndTime and, when
        /// HasTrimming, an InnerTrim range from the converted playback start and end. An InnerTrim
        /// bound stays null when its TrimInTime or TrimOutTime is null. Other modes return only the
        /// Cut range.
        /// </summary>
        public override IEnumerable<TrimmingBase> GetTrimmings()
        {
            if (this.MediaMode == StreamPlaybackMode.DirectStream)
            {
                var list = new List<TrimmingBase>();
                PlayRangeTrimming trim = new()
                {
                    Start = StartTime == null ? null : GetTimeInternal(StartTime.Value),
                    End = EndTime == null ? null : GetTimeInternal(EndTime.Value),
                    Type = PlayRangeTrimming.RangeType.Cut
                };
                list.Add(trim);
                if (HasTrimming)
                {
                    PlayRangeTrimming trimmin = new()
                    {
                        Type = PlayRangeTrimming.RangeType.InnerTrim,
                        Start = TrimInTime == null ? null : GetPlaybackStartTime(),
                        End = TrimOutTime == null ? null : GetPlaybackEndTime()
                    };
                    list.Add(trimmin);
                }
                return list;
            }
            else
			{
				var trim = new PlayRangeTrimming()
				{
					Start = StartTime == null ? null : GetTimeInternal(StartTime.Value),
					End = EndTime == null ? null : GetTimeInternal(EndTime.Value),
					Type = PlayRangeTrimming.RangeType.Cut,
				};
                return new[] { trim };
			}
		}

		/// <summary>
		/// Converts absolute source time to segment-relative time, e.g. with SegmentStartTime 5000
		/// an input of 12000 gives 7000.
		/// </summary>
		private ulong GetTimeInternal(ulong time)
		{
			if (this.SegmentVideo?.IsAbsoluteTimings == true && !this.IsUserClip)
			{
				// Times before the segment start clamp to 0 (e.g. 3000 with start 5000), which
				// also keeps the unsigned subtraction from wrapping.
				if (this.SegmentVideo.SegmentStartTime > time)
				{//If reel is post game
					return 0;
				}
				return time - this.SegmentVideo.SegmentStartTime;
			}
			return time;
		}

		/// <summary>
		/// Inverse of GetTimeInternal for unsigned values: with SegmentStartTime 5000, 7000 becomes
		/// 12000 again.
		/// </summary>
		private ulong GetOriginalTime(ulong time)
		{
			if (this.SegmentVideo?.IsAbsoluteTimings == true && !this.IsUserClip)
			{
				return time + this.SegmentVideo.SegmentStartTime;
			}
			return time;
		}

		/// <summary>
		/// Same inverse for fractional values such as the source length passed to SetTrimming.
		/// </summary>
		private double GetOriginalTime(double time)
		{
			if (this.SegmentVideo?.IsAbsoluteTimings == true && !this.IsUserClip)
			{
				return time + this.SegmentVideo.SegmentStartTime;
			}
			return time;
		}

        /// <summary>
        /// Rewrites the incoming trimming in place from segment-relative to absolute time before
        /// the base class stores it, so callers see their trimming object modified.
        /// </summary>
        public override bool SetTrimming(TrimmingBase trimming, double? sourceLength)
        {
            if (trimming.Start != null)
            {
                // A zero bound stays zero instead of being shifted to the segment start.
                trimming.Start = trimming.Start == 0 ? 0 : GetOriginalTime(trimming.Start.Value);
            }
            if (trimming.End != null)
            {
                trimming.End = trimming.End == 0 ? 0 : GetOriginalTime(trimming.End.Value);
            }
            // A missing source length becomes 0; a given one, zero included, is shifted by the
            // segment start.
            sourceLength = !sourceLength.HasValue ? 0 : GetOriginalTime(sourceLength.Value);
            return base.SetTrimming(trimming, sourceLength);
		}

        public override CustomerClipRowBaseViewModel Clone()
        {
			// The model clone keeps its ids, and the initializer overwrites the segment source the
			// constructor derived, so the copy stays bound to the same segment and order.
			var clone = new SegmentedTimelineClipViewModel((CustomerClipState)this.Model.Clone(resetIds: false),
                this.SportsData,
                this.StorageLocator,
                this.ScopeAccess,
                this.AppConfigurationService,
                this.Dispatcher,
                this.Mvvm,
                this.TaggingCommander,
                this.SyncJobsRegistry,
                this.PlaylistRowFactory,
				this.ClipTrimService) { SegmentVideo = this.SegmentVideo, SegmentOrder = this.SegmentOrder };

            // Sync state is copied onto the clone after it is fully built.
            this.CopySyncState(clone);

			return clone;
        }

        public override CustomerClipRowBaseViewModel CloneForCustomEdit()
        {
            // Ids are reset so the custom-edit copy is a separate entity from this clip.
            var roundtripClone = (CustomerClipState)Model.Clone(resetIds: true);

			CustomerClipRowBaseViewModel? customEditModel = null;
            // User clips are rebuilt as plain segmented clips after their MP4 source is marked as
            // a segment; clips with angles go through the playlist row factory.
            if (this.IsUserClip)
            {
                this.FixMp4SegmentSettings(roundtripClone);
                customEditModel = new SegmentedClipViewModel(
					roundtripClone,
					this.SportsData,
					this.StorageLocator, 
					this.ScopeAccess,
					this.AppConfigurationService,
					this.Dispatcher,
					this.Mvvm,
					this.TaggingCommander,
					this.ClipTrimService
				);
            }
            else
            {
                customEditModel = this.PlaylistRowFactory.Create(roundtripClone, null);
            }

			// The new row starts with reset sync state, while the sync job below is scheduled for
			// this original clip, not the copy.
			MediaSyncRowBaseViewModel<CustomerClipState>.ResetSyncState(customEditModel);

			// Scheduling runs on the thread pool and is not awaited, so the copy is returned
			// before the job is registered.
			Task.Run(() =>
			{
				SyncJobsRegistry.ScheduleSyncJob(new MediaSyncRequest(this));
			});
			return customEditModel;
		}

		/// <summary>
		/// Changes the cloned clip only when a segment source exists and the clip has no MP4Segment
		/// source yet. The first MP4 source is then turned into an MP4Segment whose settings copy
		/// the segment's duration, start times and game reference.
		/// </summary>
		private void FixMp4SegmentSettings(CustomerClipState clip)
		{
			if (this.SegmentVideo != null)
			{
				if (clip.Data.CustomerClip.MediaSources.All(ms => ms.SourceType != MediaSourceType.MP4Segment))
				{
					var mp4 = clip.Data.CustomerClip.MediaSources.FirstOrDefault(ms => ms.SourceType == MediaSourceType.MP4);
					if (mp4 != null)
					{
						mp4.SourceType = MediaSourceType.MP4Segment;
						mp4.Mp4SegmentSettings = new Mp4SegmentSettings()
						{
							Duration = this.SegmentVideo.Duration,
							SegmentStartTime = this.SegmentVideo.SegmentStartTime,
							SequenceStartTime = this.SegmentVideo.SequenceStartTime,
							Game = new DocumentRef() { Iid = this.SegmentVideo.GameId }
						};
					}
				}
			}
		}

	}
}
