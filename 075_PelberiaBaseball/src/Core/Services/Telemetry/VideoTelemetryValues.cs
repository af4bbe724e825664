/*
 * Maps video player settings to the telemetry strings for asset type, preroll, view area, angle
 * layout, compare values, player sides and send-to-editor contexts. Each view mode has three area
 * forms: plain, with ".VideoPlayer", and with ".CompareVideoPlayer". Modes not listed map to null.
 * Compare values pair the left and right parts with ";".
 */
using System;
using Pelberia.Baseball.Core.ViewModels.Games;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Core.Services.Telemetry;

public static class VideoTelemetryValues
{
    public const string AssetTypeStandard = "standard";
    public const string AssetTypeExtended = "extended";

    public static string MapAssetType(VideoAssetType assetType)
    {
        // UntilNextEvent is reported as "extended" and EventOnly as "standard"; other types fall
        // back to their enum name.
        return assetType switch
        {
            VideoAssetType.UntilNextEvent => AssetTypeExtended,
            VideoAssetType.EventOnly => AssetTypeStandard,
            _ => assetType.ToString()
        };
    }

    public static int MapPrerollSeconds(TimeSpan preroll)
    {
        // The cast truncates toward zero, so 4.9 seconds gives 4 and -1.5 seconds gives -1.
        return (int)preroll.TotalSeconds;
    }

    public static string MapViewArea(VideoViewContextMode mode)
    {
        // Practice mode is reported as "SinglePractice"; modes not listed give null.
        return mode switch
        {
            VideoViewContextMode.SingleGame => "SingleGame",
            VideoViewContextMode.Practice => "SinglePractice",
            VideoViewContextMode.MultiGame => "MultiGame",
            VideoViewContextMode.Reports => "Reports",
            VideoViewContextMode.MultiPractice => "MultiPractice",
            _ => null
        };
    }

    public static string MapVideoPlayerViewArea(VideoViewContextMode mode)
    {
        return mode switch
        {
            VideoViewContextMode.SingleGame => "SingleGame.VideoPlayer",
            VideoViewContextMode.Practice => "SinglePractice.VideoPlayer",
            VideoViewContextMode.MultiGame => "MultiGame.VideoPlayer",
            VideoViewContextMode.Reports => "Reports.VideoPlayer",
            VideoViewContextMode.MultiPractice => "MultiPractice.VideoPlayer",
            _ => null
        };
    }

    public static string MapScreenMode(PlayersLayout layout)
    {
        // Names count the visible angles, and TwoByTwo is told apart from OnePlusThree as
        // "FourAnglesEqual". None gives null, and layouts not listed give their enum name.
        return layout switch
        {
            PlayersLayout.None => null,
            PlayersLayout.One => "OneAngle",
            PlayersLayout.Two => "TwoAngles",
            PlayersLayout.OnePlusTwo => "ThreeAngles",
            PlayersLayout.OnePlusThree => "FourAngles",
            PlayersLayout.TwoByTwo => "FourAnglesEqual",
            _ => layout.ToString()
        };
    }

    public static string MapCompareVideoPlayerViewArea(VideoViewContextMode mode)
    {
        return mode switch
        {
            VideoViewContextMode.SingleGame => "SingleGame.CompareVideoPlayer",
            VideoViewContextMode.Practice => "SinglePractice.CompareVideoPlayer",
            VideoViewContextMode.MultiGame => "MultiGame.CompareVideoPlayer",
            VideoViewContextMode.Reports => "Reports.CompareVideoPlayer",
            VideoViewContextMode.MultiPractice => "MultiPractice.CompareVideoPlayer",
            _ => null
        };
    }

    public static string ResolveVideoPlayerViewArea(VideoViewContextMode mode, bool isCompare)
    {
        // Both branches give null for modes they do not map.
        return isCompare
            ? MapCompareVideoPlayerViewArea(mode)
            : MapVideoPlayerViewArea(mode);
    }

    public static string FormatCompareValue(string left, string right)
    {
        // For example, "  A " and null give "A;-".
        return FormatComparePart(left) + ";" + FormatComparePart(right);
    }

    /// <summary>Maps a compare panel player slot to its side name.</summary>
    public static string MapPlayerSide(int playerIndex)
    {
        // 0 and 1 are the compare slots and -1 is the main player. Any other index is sent as its
        // number, so 2 gives "2".
        return playerIndex switch
        {
            0 => "left",
            1 => "right",
            -1 => "main",
            _ => playerIndex.ToString()
        };
    }

    /// <summary>Prefixes an action context with the player it applies to.</summary>
    public static string FormatPlayerActionContext(int playerIndex, string actionContext)
    {
        // A null action context leaves a trailing colon, for example "left:".
        return MapPlayerSide(playerIndex) + ":" + actionContext;
    }

    /// <summary>Formats a playlist entry's list position as a 1-based number for telemetry display.</summary>
    public static string FormatPlaylistListIndex(int zeroBasedPlaylistIndex)
    {
        // For example, index 0 gives "1".
        return (zeroBasedPlaylistIndex + 1).ToString();
    }

    private static string FormatComparePart(string value)
    {
        // Trims surrounding whitespace and uses "-" for null, empty or whitespace values, so both
        // sides always show.
        return string.IsNullOrWhiteSpace(value) ? "-" : value.Trim();
    }

    /// <summary>
    /// Builds the action context for sending media to the editor.
    /// </summary>
    public static string FormatSendToEditorContext(string source, string angle, int? playerId = null)
    {
        // A player id takes priority over the source. For example, id 1 with angle "Top" gives
        // "right:Top", whatever the source.
        if (playerId is { } id)
        {
            return MapPlayerSide(id) + ":" + angle;
        }

        // Only the fullscreen source adds a prefix, giving "fullscreen:Top". Every other source
        // sends the bare angle.
        return source == SendToEditorSources.Fullscreen
            ? SendToEditorSources.Fullscreen
                + ":"
                + angle
            : angle;
    }

    /// <summary>
    /// Source names for FormatSendToEditorContext; only Fullscreen changes its output.
    /// </summary>
    public static class SendToEditorSources
    {
        public const string Footer = "footer";
        public const string Fullscreen = "fullscreen";
        public const string PlayerHeader = "playerHeader";
        public const string PlayerControls = "playerControls";
    }
}
