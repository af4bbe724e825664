/*
 * Category row for a player, where the player tag serves as both the row's data and its player
 * category, optionally under a team tag.
 */
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Controls.Timeline.Primitives;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.Perspectives;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Panels.Timeline;

class PlayerUserTagRowViewModel : CategorizedRowViewModelBase<EventTag>, ICategoryRow, IRowWithChildrenInSelection
{
    public PlayerUserTagRowViewModel(EventTag playerTag, TimelineTeamType teamType, EventTag teamTag = null) : base(
        playerTag, teamTag, playerTag)
    {
        Title = playerTag.Text;
        // Level 0 when there is no team tag, and 1 when the row sits under a team.
        Level = (ushort)(teamTag == null ? 0 : 1);
        TeamType = teamType;
    }

    public EventTag Referral => Data;
    public TimelineTeamType TeamType { get; }

    /// <summary>
    /// Needs the same team type, a category match on the team and player, and the tag itself equal
    /// to the player tag or having the same ordinal text.
    /// </summary>
    public bool IsMatch(EventTag tag, EventTag teamTag, EventTag playerTag, TimelineTeamType teamType)
    {
        // categories match exactly
        return TeamType == teamType && IsCategoryMatch(teamTag, playerTag) && IsMatch(tag);
    }

    public bool IsMatch(EventTag tag)
    {
        // if tag exactly equal
        if (tag == Data)
        {
            return true;
        }

        // if name of tag is equal
        return string.CompareOrdinal(Data.Text, tag.Text) == 0;
    }

    protected override string IdentityUniquePrefix => "PUT";

    /// <summary>
    /// Only the team text is added, so a row without a team ends in a trailing ";".
    /// </summary>
    public override string Identity => base.Identity + ";" + Team?.Text;
}
