/*
 * Extension helpers for export items. One polls until an item's cache state reports completion.
 * The other fills in the real media duration of items that do not support playback ranges, by
 * probing their media file.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using Pelberia.Client.Media.Core.Utilities;
using Pelberia.Client.Media.Core.Utilities.VideoInfo;
using Pelberia.Editor.Model.Content.Interfaces;

namespace Pelberia.Editor.Services.Content.Export
{
    public static class ContentExportExtensions
    {
        public static async Task WaitUntilCached(this IExportContent item, CancellationToken token,
            bool throwIfCanceled, Action doSomething = null)
        {
            // The loop polls every three seconds. doSomething runs after each delay and before the
            // state is checked again, so callers can report download progress while they wait.
            while (!item.Cached.IsCompleted())
            {
                await Task.Delay(TimeSpan.FromSeconds(3), token);
                if (throwIfCanceled)
                    token.ThrowIfCancellationRequested();
                else if (token.IsCancellationRequested)
                    break;

                doSomething?.Invoke();
            }
        }
        
        internal static async Task PopulateRealDuration(this IExportContent item, IMediaFileAnalyzer mediaFileAnalyzer)
        {
            if (item is not IExportMediaContent)
                return;

            if (item is not IPlaybackRangeNotSupported noPlaybackRange)
                return;

            try
            {
                // Returns early when a duration is already known, so a known value is never probed
                // again.
                if (noPlaybackRange.RealDuration != null) 
                    return;
                
                var mediaContent = (IExportMediaContent)item;
                var content = mediaContent.GetMediaPath();
                var info = await mediaFileAnalyzer.GetMediaInfo(content);
                // The cast truncates to whole milliseconds: 12.5 s gives 12500, and 1.0009 s gives
                // 1000. On failure the error is logged and RealDuration stays unset.
                noPlaybackRange.RealDuration = (ulong)info.Duration.TotalMilliseconds;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Populate real duration failed");
            }
        }
    }
}
