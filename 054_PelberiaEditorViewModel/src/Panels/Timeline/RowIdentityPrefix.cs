namespace Pelberia.Editor.ViewModel.Panels.Timeline;

/// <summary>
/// Static class for typical identity prefixes used by viewmodels within the timeline.
/// Equivalelt to domtag IdPrefix, but also used by timelinerows.
/// </summary>
public static class RowIdentityPrefix
{
    /// <summary>
    /// Row ids begin with one of these prefixes, so every value must stay unique. Some values are
    /// prefixes of others, for example U, UT and UTC, so match the full prefix rather than the
    /// start of a string.
    /// </summary>
    public const string Untagged = "U";
    public const string OtherTag = "OT";
    public const string PlayerUserTag = "PUT";
    public const string TagDefinition = "TD";
    public const string TeamOnly = "TO";
    public const string UserTag = "UT";
    public const string UserTagCategory = "UTC";
    public const string EventTag = "ET";
    public const string HierarchyGroup = "HG";
    /// <summary>
    /// Prefix for sequencer rows; S is also the first letter of no other prefix here.
    /// </summary>
    public const string Sequencer = "S";
    public const string CustomEditClips = "CE";
}
