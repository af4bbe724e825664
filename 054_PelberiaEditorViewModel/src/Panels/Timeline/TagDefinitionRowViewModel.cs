/*
 * Row for a tag definition from a hierarchy. It matches non-user event tags whose NodeId equals
 * the definition's Id, within the same team, player and team type.
 */
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Client.Controls.Timeline.Primitives;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.Perspectives;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Panels.Timeline;

class TagDefinitionRowViewModel : CategorizedRowViewModelBase<TagDefinition>, IHierarchicalTagOrderedRow, IRowViewModel
{
    public TagDefinitionRowViewModel(TagDefinition data, int tagOrderIndex, TimelineTeamType teamType, EventTag? teamTag = null,
        EventTag? playerTag = null) : base(data, teamTag, playerTag)
    {
        Title = data.Name;
        // Index then name, as the other ordered rows.
        TagOrderIndex = tagOrderIndex + data.Name;
        TeamType = teamType;
    }

    /// <summary>
    /// A fresh event tag is built on each read, copying Id into NodeId, HierarchyId into
    /// TagHierarchyId and Name into Text.
    /// </summary>
    public virtual EventTag Referral =>
        new()
        {
            NodeId = Data.Id,
            TagHierarchyId = Data.HierarchyId,
            Text = Data.Name
        };

    public string TagOrderIndex { get; }
    public TimelineTeamType TeamType { get; }
    protected override string IdentityUniquePrefix => "TD";
    public override string Identity => $"{base.Identity};{Team?.Text};{Player?.Text};{GetTeamTypeIdentityPart(TeamType)}";

    public bool IsMatch(EventTag tag)
    {
        // This is an ordinal comparison, so two null ids count as equal.
        return string.CompareOrdinal(Data.Id, tag.NodeId) == 0;
    }

    public bool IsMatch(EventTag tag, EventTag teamTag, EventTag playerTag, TimelineTeamType teamType)
    {
        // User tags never match here, which is the opposite of the check in the user-tag rows.
        if (tag.IsUserTag)
        {
            return false;
        }

        return TeamType == teamType && IsCategoryMatch(teamTag, playerTag) && IsMatch(tag);
    }
}
