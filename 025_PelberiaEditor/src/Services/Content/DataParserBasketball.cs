/*
 * Turns a basketball playlist into editor clips. It keeps only BasketballPlaylistClip entries,
 * sorts them by Order, and builds one CustomerClip for each. The title comes from the player's
 * name, and the timings come from the first HyperAsset on the angle named "Clips". The event data
 * starts from the shared base dictionary and adds period, clock, shot position and a list of
 * play-by-play entries. The highlight state is worked out once for the whole playlist and passed
 * to each clip, so the enabled flags agree across clips. The results are then renumbered from 1.
 */
using LanvaLix;
using LanvaLix.Editor;
using LanvaLix.Assets;
using LanvaLix.Editor.BasketballIntegration;
using LanvaLix.Sport;
using System.Linq;
using static Pelberia.Editor.Model.Constants.ClipMetaDataKeys;
using static Pelberia.Editor.Model.Constants.ClipMetaDataKeys.Basketball;
using static Pelberia.Editor.Model.Constants.ClipMetaDataKeys.Common;

namespace Pelberia.Editor.Services.Content;

internal class DataParserBasketball : DataParserBase
{
    public static IEnumerable<EditorClip> HandlePlaylist(BasketballPlaylist playlist)
    {
        // This is checked over all playlist clips before the OfType filter, so a highlighted clip
        // of another type still disables the unhighlighted basketball clips.
        var isAnyClipHighlighted = playlist.Clips.Any(c => c.IsHighlighted);
        // ToArray makes the clips concrete so that the renumbering loop changes the same objects
        // that are returned. A lazy Select would build new clips on each pass and lose the
        // numbers.
        var editorClips = playlist.Clips.OfType<BasketballPlaylistClip>().OrderBy(c => c.Order).Select(c =>
                new EditorClip
                {
                    CustomerClip = new CustomerClip
                    {
                        Game = c.Game,
                        GameDate = c.Game.Date,
                        Title = GetTitle(c),
                        EventData = GetEventData(c, isAnyClipHighlighted),
                        Timings =
                        {
                            StartIn = GetStartTime(c),
                            StartOut = GetEndTime(c)
                        },
                        Event = new SportEventRef(){Id = c.Id, Iid = c.Iid, Type = "PossessionEntity", Sport=playlist.Sport},
                        MediaSources = []
                    },
                    Angles = c.Angles,
                    Tags = []
                })
            .ToArray();
        
        // The numbers are consecutive whatever gaps the source Order had. For example, source
        // orders 5, 2, 9 are sorted to 2, 5, 9 and numbered 1, 2, 3.
        var order = 1;
        foreach (var c in editorClips)
        {
            c.CustomerClip.Order = order++;
        }

        return editorClips;
    }

    private static string GetTitle(BasketballPlaylistClip clip)
    {
        return clip.Player?.Name ?? string.Empty;
    }

    private static int GetStartTime(BasketballPlaylistClip clip)
    {
        // Start falls back to 0 when there is no "Clips" angle, no HyperAsset on it, or no event
        // timing.
        var angle = clip.Angles.FirstOrDefault(a => a.Angle.Name == ClipsAngleName);
        var hyperAsset = angle?.VideoSources.OfType<HyperAsset>().FirstOrDefault();
        // The cast to int drops fractional milliseconds, so 1234.9 becomes 1234.
        return (int)(hyperAsset?.EventTimings.FirstOrDefault()?.StartTime?.TotalMilliseconds ?? 0);
    }

    private static int GetEndTime(BasketballPlaylistClip clip)
    {
        var angle = clip.Angles.FirstOrDefault(a => a.Angle.Name == ClipsAngleName);
        var hyperAsset = angle?.VideoSources.OfType<HyperAsset>().FirstOrDefault();
        // With no timing found, the end falls back to clip.Duration, so the clip spans from 0 to
        // its duration.
        return (int)(hyperAsset?.EventTimings.FirstOrDefault()?.EndTime?.TotalMilliseconds ?? clip.Duration);
    }

    private static Dictionary<string, object> GetEventData(BasketballPlaylistClip clip, bool isAnyClipHighlighted)
    {
        var eventData = GetEventDataBase(clip, isAnyClipHighlighted);
        eventData[IsHome] = clip.IsHome;
        eventData[Clock] = clip.Clock;
        eventData[Period] = clip.Period;

        var homeAwayPlayers = new List<Dictionary<string, object>>();
        // The list is stored before it is filled; because it is the same reference, the entries
        // added below appear in the event data.
        eventData[PlayByPlays] = homeAwayPlayers;
        
        eventData["zone"] = clip.IsZone;
        // A shot at (0, 0) is treated as no shot, and the keys are left out. Coordinates are
        // stored as strings.
        if (clip.ShotX != 0 || clip.ShotY != 0)
        {
            eventData[PositionX] = clip.ShotX.ToString();
            eventData[PositionY] = clip.ShotY.ToString();
        }

        if (clip.Pbps is not null)
        {
            foreach (var pbp in clip.Pbps)
            {
                var homeAwayPlayer = new Dictionary<string, object>();
                homeAwayPlayers.Add(homeAwayPlayer);
                // Each play-by-play entry repeats the clip's enabled rule under the literal key
                // "isEnabled".
                homeAwayPlayer["isEnabled"] = !isAnyClipHighlighted || clip.IsHighlighted;
                // An entry with no primary player counts as home.
                homeAwayPlayer[IsHome] = pbp.PrimaryPlayer?.IsHome ?? true;
                homeAwayPlayer[Description] = pbp.Description;
                // The scores come from the clip, not from the play-by-play, so every entry of one
                // clip carries the same score.
                homeAwayPlayer["homeScore"] = clip.HomeScore.ToString();
                homeAwayPlayer["awayScore"] = clip.AwayScore.ToString();
                    
                if(pbp.PrimaryPlayer is not null)
                {
                    // A missing jersey number is written as "0".
                    homeAwayPlayer["primaryPlayerNumber"] = pbp.PrimaryPlayer.Number?.ToString() ?? "0";
                    homeAwayPlayer["primaryPlayer"] = new Dictionary<string, object>
                    {
                        { "_id", pbp.PrimaryPlayer.Id }, 
                        { "iid", pbp.PrimaryPlayer.Iid.ToString() }, 
                        { "firstName", pbp.PrimaryPlayer.FirstName }, 
                        { "lastName", pbp.PrimaryPlayer.LastName }, 
                        { "name", pbp.PrimaryPlayer.Name } 
                    };
                }

                if(pbp.SecondaryPlayer is not null)
                {
                    // The secondary player follows the same layout and "0" default as the primary.
                    homeAwayPlayer["secondaryPlayerNumber"] = pbp.SecondaryPlayer.Number?.ToString() ?? "0";
                    homeAwayPlayer["secondaryPlayer"] = new Dictionary<string, object>
                    {
                        { "_id", pbp.SecondaryPlayer.Id }, 
                        { "iid", pbp.SecondaryPlayer.Iid.ToString() }, 
                        { "firstName", pbp.SecondaryPlayer.FirstName }, 
                        { "lastName", pbp.SecondaryPlayer.LastName }, 
                        { "name", pbp.SecondaryPlayer.Name } 
                    };
                }
            }
        }
        
        return eventData;
    }

}
