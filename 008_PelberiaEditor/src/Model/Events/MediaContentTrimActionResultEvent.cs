/*
 * Pub-sub event reporting a trim result. Its Result factory builds the payload in one call from
 * the content id, the trimming, the sync options and a follow-up action.
 */
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Playback;
using System;

namespace Pelberia.Editor.Model.Events;

public class MediaContentTrimActionResultEvent : PubSubEvent<MediaContentTrimEventArgs>
{
    /// <summary>
    /// Passes the trimming through the constructor because Trimming has a private setter; the other
    /// three values are set through the object initializer.
    /// </summary>
    public static MediaContentTrimEventArgs Result(string contentId, TrimmingBase trimmings, TrimSyncOptions options, Action afterTrimAction)
    {
        return new MediaContentTrimEventArgs(trimmings)
        {
            ContentId = contentId,
            Options = options,
            AfterTrimAction = afterTrimAction
        };
    }
}

public class MediaContentTrimEventArgs : EventArgs
{
    public string ContentId { get; set; }

    /// <summary>
    /// Private setter, so only the constructor assigns Trimming and it stays fixed once the payload
    /// exists.
    /// </summary>
    public TrimmingBase Trimming { get; private set; }

    public TrimSyncOptions Options { get; set; }

    /// <summary>
    /// Optional action to execute after the trim has been applied.
    /// </summary>
    public Action AfterTrimAction { get; set; }

    public MediaContentTrimEventArgs(TrimmingBase trimming)
    {
        Trimming = trimming;
    }
}
