/*
 * Row for one user tag in the ordered hierarchy. It matches only user tags in the same team type
 * and category, either by equality or by node id plus text.
 */
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Controls.Timeline.Primitives;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.Perspectives;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Panels.Timeline;

class UserTagRowViewModel : CategorizedRowViewModelBase<EventTag>, IHierarchicalTagOrderedRow, IUserTagRow

{
    public UserTagRowViewModel(EventTag data, int tagOrderIndex, TimelineTeamType teamType, EventTag? teamTag = null,
        EventTag? playerTag = null) : base(data, teamTag, playerTag)
    {
        Title = data.Text;
        // Index then text, as the other ordered rows.
        TagOrderIndex = tagOrderIndex + data.Text;
        TeamType = teamType;
    }

    public EventTag Referral => Data;
    public string TagOrderIndex { get; }
    protected override string IdentityUniquePrefix => "UT";
    /// <summary>
    /// NodeId is part of the identity, so the same text under two different nodes gives two
    /// different identities.
    /// </summary>
    public override string Identity => $"{base.Identity};{Team?.Text};{Player?.Text};{Data.NodeId};{GetTeamTypeIdentityPart(TeamType)}";
    public TimelineTeamType TeamType { get; }

    public virtual bool IsMatch(EventTag tag)
    {
        // if tag exactly equal
        if (tag == Data)
        {
            return true;
        }

        // if node id and text of tag is equal
        return string.CompareOrdinal(Data.NodeId, tag.NodeId) == 0 && string.CompareOrdinal(tag.Text, Data.Text) == 0;
    }

    /// <summary>
    /// Non-user tags are rejected first. After that, team type, the team and player category, and
    /// the tag match must all hold.
    /// </summary>
    public virtual bool IsMatch(EventTag tag, EventTag teamTag, EventTag playerTag, TimelineTeamType teamType)
    {
        if (!tag.IsUserTag)
        {
            return false;
        }

        // categories match exactly and tag is a user tag
        if (TeamType == teamType && IsCategoryMatch(teamTag, playerTag) && IsMatch(tag))
        {
            return true;
        }

        return false;
    }
}
