/*
 * Builds the part of a clip's event-data dictionary that every sport shares: a version marker, the
 * description, an optional player block with whitespace-normalised names, and an enabled flag. The
 * sport-specific parsers call GetEventDataBase first and then add their own keys to the returned
 * dictionary.
 */
using LanvaLix;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Editor;
using LanvaLix.Editor.BasketballIntegration;
using LanvaLix.Sport;
using System.Text.RegularExpressions;
using static Pelberia.Editor.Model.Constants.ClipMetaDataKeys;
using static Pelberia.Editor.Model.Constants.ClipMetaDataKeys.Basketball;
using static Pelberia.Editor.Model.Constants.ClipMetaDataKeys.Common;

namespace Pelberia.Editor.Services.Content;

internal abstract partial class DataParserBase
{
    protected const string ClipsAngleName = "Clips";

    /// <summary>
    /// Matches any run of whitespace so that it can be collapsed to one space, with a 30000 ms
    /// match timeout.
    /// </summary>
    [GeneratedRegex(@"\s+", RegexOptions.IgnoreCase, 30000)]
    private static partial Regex ReplaceSpacesRegex();
    
    private static string TrimPlayerName(string name)
    {
        // A null name becomes an empty string, and inner runs of spaces collapse, so "  Ann   Lee
        // " becomes "Ann Lee".
        return ReplaceSpacesRegex().Replace(name?.Trim() ?? string.Empty, " ");
    }

    protected static Dictionary<string, object> GetEventDataBase(PlaylistClip clip, bool isAnyClipHighlighted)
    {
        Dictionary<string, object> eventData = new()
            { { VersionKey, VersionNotLegacy }, { Description, clip.Description }};
        if(clip.Player is not null)
        {
            eventData["player"] = new Dictionary<string, object> {
                {nameof(PlayerRef.FirstName), TrimPlayerName(clip.Player.FirstName)}, 
                {nameof(PlayerRef.LastName), TrimPlayerName(clip.Player.LastName)}, 
                {nameof(PlayerRef.Name), TrimPlayerName(clip.Player.Name)}
            };
        }
        
        // If no clip in the playlist is highlighted, every clip is enabled; otherwise only the
        // highlighted clips are.
        eventData[IsEnabled] = !isAnyClipHighlighted || clip.IsHighlighted;
        return eventData;
    }
}
