/*
 * Brings stored PlaybackOptions up to LatestVersion by rewriting older fields into current ones,
 * then stamps the version even when nothing ran. The steps run in order: the old clip-to-clip flag
 * becomes PlaylistPlaybackMode and is cleared, GameAndClip modes fall back to Clip, data below
 * version 2 copies the playlist and source timeline modes into the combined edit modes, and data
 * below version 3 turns autoplay on only when both are Clip. ValidateObsoleteMembers logs and
 * clears the old flag if it is still set.
 */
using Serilog;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Playback;

namespace Pelberia.Editor.Infrastructure.Services.Configuration.Migrations;

public static class PlaybackOptionsMigrateExtensions
{
    public static void MigrateIfNeeded(this PlaybackOptions options)
    {
        if (options.Version < options.LatestVersion)
        {
            if (options.CustomEditClipToClipEnabled != null)
            {
                options.PlaylistPlaybackMode = (bool)options.CustomEditClipToClipEnabled
                    ? FullGamePlayback.Clip
                    : FullGamePlayback.Game;
                // Cleared so the flag is not applied again and ValidateObsoleteMembers has nothing
                // to warn about.
                options.CustomEditClipToClipEnabled = null;
            }

            if (options.PlaylistPlaybackMode == FullGamePlayback.GameAndClip)
            {
                options.PlaylistPlaybackMode = FullGamePlayback.Clip;
            }

            if (options.SequencerPlaybackMode == FullGamePlayback.GameAndClip)
            {
                options.SequencerPlaybackMode = FullGamePlayback.Clip;
            }

            // Runs after the GameAndClip rewrite above, so the playlist mode copied here is
            // already Clip or Game.
            if (options.Version < 2)
            {
                // Upep version 2 merge the playlist and sequencer to a common custom edit playback
#pragma warning disable CS0618 // Type or member is obsolete
                options.CustomEditsPlaybackMode = options.PlaylistPlaybackMode;
                options.SourceEditsPlaybackMode = options.SourceEditTimelinePlaybackMode;
#pragma warning restore CS0618 // Type or member is obsolete
            }

            if (options.Version < 3)
            {
                // Example: version 1 data with the old flag true gets PlaylistPlaybackMode Clip,
                // which becomes CustomEditsPlaybackMode Clip; autoplay is then on only if
                // SourceEditsPlaybackMode is Clip as well.
                options.IsAutoplayClipMode = options.CustomEditsPlaybackMode == FullGamePlayback.Clip &&
                                             options.SourceEditsPlaybackMode == FullGamePlayback.Clip;
            }
        }

        // Update the version to prevent running this method needlessly in the future
        options.Version = options.LatestVersion;
    }

    public static void ValidateObsoleteMembers(this PlaybackOptions options)
    {
        if (options.CustomEditClipToClipEnabled is not null)
        {
            Log.Warning("Overwriting PlaybackOptions.CustomEditClipToClipEnabled value {CustomEditClipToClipEnabled}",
                options.CustomEditClipToClipEnabled);
#pragma warning disable CS0612 // Type or member is obsolete
            options.CustomEditClipToClipEnabled = null;
#pragma warning restore CS0612 // Type or member is obsolete
        }
    }
}
