/*
 * Turns a batball playlist into editor clips. It keeps only BatballPlaylistClip entries, sorts
 * them by Order, and builds one CustomerClip for each. The timings and the single media source
 * come from the video on the first segment of the first track in the clip's VideoGroup. The event
 * data is a flat dictionary of pitch and at-bat fields built here, without the shared base helper.
 * The clips are then renumbered from 1.
 */
using LanvaLix;
using LanvaLix.Assets;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Editor;
using LanvaLix.Sport;
using System.Linq;
using static Pelberia.Editor.Model.Constants.ClipMetaDataKeys;
using static Pelberia.Editor.Model.Constants.ClipMetaDataKeys.Baseball;
using static Pelberia.Editor.Model.Constants.ClipMetaDataKeys.Common;

namespace Pelberia.Editor.Services.Content;

internal class DataParserBatball : DataParserBase
{
    public static IEnumerable<EditorClip> HandlePlaylist(BatballPlaylist playlist)
    {
        // Unlike the basketball parser, this one has no highlight handling and sets no Angles.
        var editorClips = playlist.Clips.OfType<BatballPlaylistClip>().OrderBy(c => c.Order).Select(c =>
                new EditorClip
                {
                    CustomerClip = new CustomerClip
                    {
                        Game = c.Game,
                        GameDate = c.Game.Date,
                        Title = GetTitle(c),
                        Comments = c.Description,
                        EventData = GetEventData(c),
                        Timings =
                        {
                            StartIn = GetStartTime(c),
                            StartOut = GetEndTime(c)
                        },
                        Event = new SportEventRef(){Id = c.Id, Iid = c.Iid, Type = "BatballEvent", Sport=playlist.Sport},
                        MediaSources = GetMediaSources(c)
                    },
                    Tags = []
                })
            .ToArray();
        
        // The renumbering gives consecutive values from 1, in sorted order.
        var order = 1;
        foreach (var c in editorClips)
        {
            c.CustomerClip.Order = order++;
        }

        return editorClips;
    }

    private static string GetTitle(BatballPlaylistClip clip)
    {
        return clip.Title;
    }

    private static int GetStartTime(BatballPlaylistClip clip)
    {
        // A missing VideoGroup, an empty track list or an empty segment list gives a start of 0.
        var videoEntity = clip.VideoGroup?.VideoTracks.FirstOrDefault()?.Segments.FirstOrDefault()?.Video;
        return (int)(videoEntity?.InterestedMillisOffsetStart ?? 0);
    }

    private static int GetEndTime(BatballPlaylistClip clip)
    {
        var videoEntity = clip.VideoGroup?.VideoTracks.FirstOrDefault()?.Segments.FirstOrDefault()?.Video;
        // The end also falls back to 0, so a clip with no video has timings 0 to 0.
        return (int)(videoEntity?.InterestedMillisOffsetEnd ?? 0);
    }

    private static List<MediaSource> GetMediaSources(BatballPlaylistClip clip)
    {
        var videoEntity = clip.VideoGroup?.VideoTracks.FirstOrDefault()?.Segments.FirstOrDefault()?.Video;
        // With no video, the clip gets an empty source list rather than null.
        if (videoEntity is null)
        {
            return [];
        }

        var mediaSource = new MediaSource() { MediaIdentifier = videoEntity.Id, SourceType = MediaSourceType.Video };
        return [mediaSource];
    }

    private static Dictionary<string, object> GetEventData(BatballPlaylistClip clip)
    {
        Dictionary<string, object> eventData = new()
        {
            {Description, clip.Description},
            {Hitter, clip.Hitter},
            {Inning, (clip.InningTop ? "T" : "B") + clip.Inning},
            {Model.Constants.ClipMetaDataKeys.Baseball.PitchResult, clip.PitchResult},
            {PitchType, clip.PitchType},
            {Pitcher, clip.Pitcher},
            {RunnersOnBase, clip.RunnersOnBase},
            {Score, $"{clip.HomeTeamScore}-{clip.AwayTeamScore}"},
            {VeloType, "MPH"},
            {Velocity, clip.Velocity},
            {BipResult, clip.BipResult},
            {BipType, clip.BipType},
            {NonBiPResult, clip.NonBipResult},
            {Outs, clip.Outs},
            {Model.Constants.ClipMetaDataKeys.Baseball.Count, $"{clip.Count.Balls}-{clip.Count.Strikes}"}
        };
        
        return eventData;
    }

}
