using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.Perspectives;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Panels.Timeline;

/// <summary>
/// Timeline row that is matched against event tags.
/// </summary>
internal interface IRowViewModel
{
    /// <summary>
    /// The tag that is in the referral of the clip that this row is visible in.
    /// </summary>
    public EventTag Referral { get; }

    /// <summary>
    /// Whether the provided tag matches this row or any tags inside this row.
    /// </summary>
    public bool IsMatch(EventTag tag);

    /// <summary>
    /// Whether the provided tag and categorization tags matches this row or any tags inside this row.
    /// </summary>
    bool IsMatch(EventTag tag, EventTag teamTag, EventTag playerTag, TimelineTeamType teamType);
}
