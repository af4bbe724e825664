/*
 * Row for a user tag in the ordered hierarchy, matched by hierarchy id and text and scoped by
 * team, player and team type.
 */
using Pelberia.Client.Controls.Timeline.Primitives;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.Perspectives;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Panels.Timeline;

class OtherTagRowViewModel : CategorizedRowViewModelBase<EventTag>, IHierarchicalTagOrderedRow, IUserTagRow
{
    public OtherTagRowViewModel(EventTag data, int tagOrderIndex, TimelineTeamType teamType, EventTag? teamTag = null,
        EventTag? playerTag = null) : base(data, teamTag, playerTag)
    {
        Title = data.Text;
        // The index goes before the text in the order string, e.g. 3 and "Pass" give "3Pass".
        TagOrderIndex = tagOrderIndex + data.Text;
        TeamType = teamType;
    }

    public virtual EventTag Referral => Data;
    public string TagOrderIndex { get; }
    protected override string IdentityUniquePrefix => "OT";
    public override string Identity => $"{base.Identity};{Team?.Text};{Player?.Text};{GetTeamTypeIdentityPart(TeamType)}";
    public TimelineTeamType TeamType { get; }
    
    public virtual bool IsMatch(EventTag tag)
    {
        // if hierarchy and text of tag are equal
        return string.CompareOrdinal(Data.TagHierarchyId, tag.TagHierarchyId) == 0 && string.CompareOrdinal(Data.Text, tag.Text) == 0;
    }

    /// <summary>
    /// Non-user tags are rejected before anything else. After that, team type, the team and player
    /// category, and hierarchy id plus text must all match.
    /// </summary>
    public virtual bool IsMatch(EventTag tag, EventTag teamTag, EventTag playerTag, TimelineTeamType teamType)
    {
        if (!tag.IsUserTag)
        {
            return false;
        }

        // categories match exactly and tag is a user tag
        if (teamType == TeamType && IsCategoryMatch(teamTag, playerTag) && IsMatch(tag))
        {
            return true;
        }

        return false;
    }
}
