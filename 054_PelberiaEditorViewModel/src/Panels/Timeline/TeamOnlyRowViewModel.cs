/*
 * Level 1 "Team" row that collects tags that have a team but no player, within one team type. A
 * SportEventTag supplies its own team text. For other tags the team comes from the caller's team
 * tag. In both cases the passed playerTag must be null.
 */
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Controls.Timeline.Primitives;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.Perspectives;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Panels.Timeline;

class TeamOnlyRowViewModel : CategorizedRowViewModelBase<string>, IAggregationRow, ICategoryRow
{
    /// <summary>
    /// The team name becomes the row's data, and no team or player category tags are given.
    /// </summary>
    public TeamOnlyRowViewModel(string? teamName, TimelineTeamType teamType) : base(teamName, null, null)
    {
        Title = "Team";
        Level = 1;
        TeamType = teamType;
    }

    public string? TeamName => Data;
    /// <summary>
    /// e.g. team "Home" gives the text "Team OnlyHome", and a null team gives "Team Only".
    /// </summary>
    public EventTag Referral => new() { Text = "Team Only" + TeamName };
    protected override string IdentityUniquePrefix => "TO";
    public override string Identity => base.Identity + ";" + TeamName;
    public TimelineTeamType TeamType { get; }

    public bool IsMatch(EventTag tag)
    {
        var sportEventTag = tag as SportEventTag;

        // if team must match tag info and player tag is null
        if (sportEventTag != null && sportEventTag.TeamTagText == TeamName && sportEventTag.PlayerTagText == null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Unlike the one-argument overload, the SportEventTag branch checks the passed playerTag
    /// rather than the tag's own PlayerTagText.
    /// </summary>
    public bool IsMatch(EventTag tag, EventTag? teamTag, EventTag? playerTag, TimelineTeamType teamType)
    {
        if (teamType != TeamType)
        {
            return false;
        }

        var sportEventTag = tag as SportEventTag;

        // if tag is a sport event tag and player tag is null
        if (sportEventTag != null && playerTag == null)
        {
            if (sportEventTag?.TeamTagText == TeamName)
            {
                return true;
            }
        }

        if (tag is not SportEventTag && playerTag == null)
        {
            // A null teamTag reads as null here, so it matches a row whose TeamName is null.
            if (teamTag?.Text == TeamName)
            {
                return true;
            }
        }

        return false;
    }
}
