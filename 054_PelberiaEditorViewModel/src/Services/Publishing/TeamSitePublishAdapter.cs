/*
 * Builds a request to create a practice session from an edit and its clips, turning each clip into
 * one event per tagged player, or a single event without a player. CreatePracticeSession loads the
 * tag hierarchy into a field that GetPlayers and GetTeam read, so those helpers rely on that call
 * having run first. Each event records which stat tags the clip carries, its team, its segment and
 * its video timing, and gets a text description built from those values.
 */
using System.Text;

using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Interfaces;
using LanvaLix.Editor;
using LanvaLix.Tagging;
using TagHierarchy = Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy.TagHierarchy;

namespace Pelberia.Editor.ViewModel.Services.Publishing;

public partial class TeamSitePublishAdapter : ITeamSitePublishAdapter
{
    private readonly ITagHierarchyRepository _tagHierarchyRepository;
    /// <summary>
    /// Replaced on every CreatePracticeSession call, so each request uses the hierarchy as it is at
    /// that moment.
    /// </summary>
    private IEnumerable<TagHierarchy> _tagHierarchy;

    public TeamSitePublishAdapter(ITagHierarchyRepository tagHierarchyRepository)
    {
        _tagHierarchyRepository = tagHierarchyRepository;
    }

    public CreatePracticeSessionRequest CreatePracticeSession(CustomerEditState edit, PublishPracticeSessionData practiceSessionData,
        IEnumerable<CustomerClipState> clips)
    {
        // Must be loaded before the events are built; the ToArray below forces the lazy event
        // sequence to run now, while this hierarchy is current.
        _tagHierarchy = _tagHierarchyRepository.Get();

        var practiceSession = new CreatePracticeSessionRequest
        {
            Date = practiceSessionData.Date,
            EditId = edit.Data.Id,
            Title = practiceSessionData.Title,
            PracticeSessionEvents = GetPracticeSessionEvents(clips, edit).ToArray()
        };

        return practiceSession;
    }

    private IEnumerable<CreatePracticeSessionEventRequest> GetPracticeSessionEvents(IEnumerable<CustomerClipState> clips, CustomerEditState edit)
    {
        // Pairs each clip with its segment in the edit; the segment may be null, which is checked
        // before it is used.
        var clipsWithTheirSegments = clips.GetSegmentsForClips(edit);

        foreach (var (clip, clipSegment) in clipsWithTheirSegments)
        {
            var players = GetPlayers(clip.Data.Tags).ToArray();
            if (players.IsEmpty())
            {
                // A single null entry makes sure a clip with no player tags still gives one event,
                // with Player left null so the description falls back to the team name.
                players = new PracticeSessionEventPlayer[] { null };
            }

            foreach (var player in players)
            {
                var eventRequest = new CreatePracticeSessionEventRequest
                {
                    Assist = ContainsTag(clip.Data.Tags, "5e456a24cdfb44a81c4b2c49"),
                    Block = ContainsTag(clip.Data.Tags, "5e456a24cdfb44a81c4b2c4c"),
                    Foul = ContainsTag(clip.Data.Tags, "5e456a24cdfb44a81c4b2c50"),
                    Steal = ContainsTag(clip.Data.Tags, "5e456a24cdfb44a81c4b2c4b"),
                    Turnover = ContainsTag(clip.Data.Tags, "5e456a24cdfb44a81c4b2c46"),
                    DefensiveRebound = ContainsTag(clip.Data.Tags, "5e456a24cdfb44a81c4b2c48"),
                    OffensiveRebound = ContainsTag(clip.Data.Tags, "5e456a24cdfb44a81c4b2c47"),
                    Shot2Attempt = ContainsTag(clip.Data.Tags, "5e456a24cdfb44a81c4b2c3d"),
                    Shot2Made = ContainsTag(clip.Data.Tags, "5e456a24cdfb44a81c4b2c3f"),
                    Shot3Attempt = ContainsTag(clip.Data.Tags, "5e456a24cdfb44a81c4b2c40"),
                    Shot3Made = ContainsTag(clip.Data.Tags, "5e456a24cdfb44a81c4b2c42"),
                    FreeThrowAttempt = ContainsTag(clip.Data.Tags, "5e456a24cdfb44a81c4b2c43"),
                    FreeThrowMade = ContainsTag(clip.Data.Tags, "5e456a24cdfb44a81c4b2c45"),
                    Team = GetTeam(clip.Data.Tags),
                    Player = player,
                    Video = GetVideo(clip)
                };

                if (clipSegment != null)
                {
                    eventRequest.EventSegment = new PracticeSessionEventSegment
                    {
                        Name = clipSegment.Name,
                        TypeId = clipSegment.TypeId
                    };
                }

                // Set last because GetDescription reads the Player, Team and flag values assigned
                // above.
                eventRequest.Description = GetDescription(eventRequest);

                yield return eventRequest;
            }
        }
    }

    /// <summary>
    /// Starts with the player's number and name, or the team name if there is no player, then
    /// appends a " &gt; " part for each set flag. For example, player 7 named A with Assist and
    /// Shot2Attempt set but Shot2Made not set gives "7 A &gt; Assist &gt; Miss 2 Pts".
    /// </summary>
    private string GetDescription(CreatePracticeSessionEventRequest request)
    {
        var description = new StringBuilder();

        if (request.Player != null)
        {
            if (request.Player.Number.HasValue)
            {
                description.Append(request.Player.Number + " ");
            }
            description.Append(request.Player.Name ?? "");
        }
        else if (request.Team != null)
        {
            description.Append(request.Team.Name ?? "");
        }

        if (request.Assist)
        {
            description.Append(" > Assist");
        }

        if (request.Block)
        {
            description.Append(" > Block");
        }

        if (request.Foul)
        {
            description.Append(" > Foul");
        }

        if (request.Steal)
        {
            description.Append(" > Steal");
        }

        if (request.Turnover)
        {
            description.Append(" > Turnover");
        }

        if (request.DefensiveRebound)
        {
            description.Append(" > Defensive Rebound");
        }

        if (request.OffensiveRebound)
        {
            description.Append(" > Offensive Rebound");
        }

        if (request.Shot2Attempt)
        {
            // Shot2Made has an effect only when Shot2Attempt is set; a made flag on its own adds
            // nothing. The same holds for the 3-point and free-throw pairs below.
            description.Append(request.Shot2Made ? " > Made 2 Pts" : " > Miss 2 Pts");
        }

        if (request.Shot3Attempt)
        {
            description.Append(request.Shot3Made ? " > Made 3 Pts" : " > Miss 3 Pts");
        }

        if (request.FreeThrowAttempt)
        {
            description.Append(" > Free Throw");
            description.Append(request.FreeThrowMade ? " > Made" : " > Miss");
        }

        return description.ToString();
    }

    private PracticeSessionEventVideo GetVideo(CustomerClipState clip)
    {
        // Only a HyperAsset media source gives a video; with no sources, or none of that type, the
        // event has no video.
        var directSource = clip.Data.CustomerClip.MediaSources?.FirstOrDefault(x => x.SourceType == MediaSourceType.HyperAsset);
        if (directSource != null)
        {
            var directPlaybackTimings = new Pelberia.Editor.Infrastructure.Content.DirectPlaybackTimings(clip);
            return new PracticeSessionEventVideo
            {
                AssetId = directSource.MediaIdentifier,
                StartTime = (uint)directPlaybackTimings.GetPlaybackStartTime(),
                EndTime = (uint)directPlaybackTimings.GetPlaybackEndTime()
            };
        }

        return null;
    }

    /// <summary>
    /// One player per tag of the clip that lies in a player hierarchy; the tag's node is the
    /// player and its text the player's name.
    /// </summary>
    private IEnumerable<PracticeSessionEventPlayer> GetPlayers(List<EventTag> dataTags)
    {
        // Reads the hierarchy field set in CreatePracticeSession.
        return _tagHierarchy.GetPlayerTags(dataTags)
            .Select(tag => new PracticeSessionEventPlayer { Id = tag.NodeId, Name = tag.Text });
    }

    /// <summary>
    /// The first team tagged on the clip, or null when the clip carries no team tag.
    /// </summary>
    private LanvaLix.BasicMonikerRef GetTeam(List<EventTag> dataTags)
    {
        var teamTag = _tagHierarchy.GetTeamTags(dataTags).FirstOrDefault();
        return teamTag == null ? null : new LanvaLix.BasicMonikerRef { Id = teamTag.NodeId, Name = teamTag.Text };
    }

    /// <summary>
    /// Compares node ids with ordinal string equality, and an empty tag list gives false.
    /// </summary>
    private bool ContainsTag(List<EventTag> dataTags, string nodeId)
    {
        var tag = GetTagByNode(dataTags, nodeId);
        return tag != null;
    }

    private EventTag GetTagByNode(List<EventTag> dataTags, string nodeId)
    {
        return dataTags.FirstOrDefault(tag => tag.NodeId == nodeId);
    }
}
