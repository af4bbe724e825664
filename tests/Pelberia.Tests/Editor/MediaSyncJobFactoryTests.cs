/*
 * Checks that MediaSyncJobFactory, given syncable content with a null first source and an online
 * second source, builds a job that fails on the missing cache place rather than on its sources.
 * FallbackClip serves both as the content and as its own sync target.
 */
using LanvaLix.Editor;
using Pelberia.Client.Media;
using Pelberia.Editor.Data;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.Services;

namespace Pelberia.Tests.Editor;

public class MediaSyncJobFactoryTests
{
    /// <summary>
    /// GetMediaSource answers the first non-null source, while GetMediaSources answers all of them,
    /// nulls included. Both cache paths are empty strings, which is the lack this test expects the
    /// job to fail on.
    /// </summary>
    private sealed class FallbackClip(params IResourceMediaSource[] sources) : IResourceFallbackContent, ISyncableContent
    {
        public string Title => "clip";
        public MediaContentType ContentType => default;
        public bool CanTrim => false;
        public bool CanSwitchPlayerMode => false;
        public bool CanStartLate => false;
        public string Id => "c1";
        public IEnumerable<TrimmingBase> GetTrimmings() => [];
        public bool SetTrimming(TrimmingBase trimming, double? sourceLength) => false;
        public ulong GetPlaybackStartTime() => 0;
        public ulong GetPlaybackEndTime() => 5000;
        public string GetCachePath() => string.Empty;
        public string GetFallbackCachePath() => string.Empty;
        public IResourceMediaSource GetMediaSource() => sources.FirstOrDefault(s => s != null);
        public IEnumerable<IResourceMediaSource> GetMediaSources() => sources;
        public IPlaybackContent Content => this;
        /// <summary>
        /// The sync id is the content id "c1"; the job writes its state, progress and error back
        /// onto these settable properties.
        /// </summary>
        public string SyncId => Id;
        public int DownloadProgress { get; set; }
        public MediaSyncJobState MediaSyncState { get; set; }
        public string MediaSyncError { get; set; }
        public string MediaSyncCancelReasoning { get; set; }
    }

    // A clip whose first source is missing but whose second is online gets past the source checks
    // and fails on what it really lacks, a place in the local cache.
    [Fact]
    public void A_fallback_clip_with_a_missing_first_source_fails_on_its_cache_place()
    {
        var online = new ResourceMediaSource(new MediaSource { MediaIdentifier = "https://media.example/clip.mp4" });

        // The factory gets null as its argument, and the clip's sources are null followed by the
        // online one.
        var job = new MediaSyncJobFactory(null).Create(new FallbackClip(null, online));

        Assert.Equal(MediaSyncJobState.Failed, job.State);
        // The job is built already failed, with this exact error text.
        Assert.Equal("Missing content local placement", job.Error);
    }
}
