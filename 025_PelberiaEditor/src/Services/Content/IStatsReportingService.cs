/*
 * Reports asynchronously that a video was seen and that a clip was watched, with an unsigned
 * percentage, or unwatched.
 */
using Pelberia.Editor.Model.Content.Interfaces;

namespace Pelberia.Editor.Services.Content;

public interface IStatsReportingService
{
    Task ReportVideoSeen(IPlaybackContent args);
    
    /// <summary>
    /// uint means the percentage cannot be negative, though the type alone does not cap it at 100.
    /// </summary>
    Task ReportClipWatched(string clipId, uint watchedPercent);
    
    Task ReportClipUnwatched(string clipId);
}
