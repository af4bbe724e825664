/*
 * Holds compile-time string constants for the basketball tag hierarchy: perspective and hierarchy
 * display names, hierarchy ids, and node ids grouped into box score, transition and play call
 * areas. Being const, each value is copied into every assembly that uses it at compile time, so
 * changing a value means recompiling those callers.
 */
namespace Pelberia.Editor.Infrastructure.Services.Sports.Basketball;

/// <summary>
/// Constants for the basketball tag hierarchy (structural lookups).
/// Node identifiers and display names are kept separate so callers can choose
/// which one they need for a given lookup strategy.
/// </summary>
public static class BasketballTagHierarchyConstants
{
    /// <summary>
    /// Display names, not ids. The players perspective is "Players", while PlayerHierarchyName is
    /// the singular "Player", so the two cannot be swapped.
    /// </summary>
    public const string PlayCallsPerspective = "Play Calls";
    public const string BoxScorePerspective = "Box Score";
    public const string TeamsPlayersPerspective = "Players";
    public const string PlayerHierarchyName = "Player";
    public const string PlayTypesPerspective = "Play Types";

    /// <summary>
    /// PracticeTeamHierarchyId and TeamHierarchyId differ only in their last character, so take
    /// care when copying them.
    /// </summary>
    public const string PracticeTeamHierarchyId = "5e456a27663c6b5fc446a61b";
    public const string TeamHierarchyId = "5e456a27663c6b5fc446a61a";
    public const string PlayerHierarchyId = "5e456a28663c6b5fc446a61c";
    public const string OutcomeHierarchyId = "5e456a29663c6b5fc446a61f";
    public const string UserTagsHierarchyId = "5e456a2a663c6b5fc446a622";

    // Shooting — BoxScore shots
    public const string FGANodeId = "5e456a24cdfb44a81c4b2c3a";
    /// <summary>
    /// FGmNodeId and FGMNodeId differ only in letter case; C# identifiers are case sensitive, so
    /// both exist with separate ids. The Two, Three and FT groups below follow the same pattern.
    /// </summary>
    public const string FGmNodeId = "5e456a24cdfb44a81c4b2c3b";
    public const string FGMNodeId = "5e456a24cdfb44a81c4b2c3c";
    public const string TwoFGANodeId = "5e456a24cdfb44a81c4b2c3d";
    public const string TwoFGmNodeId = "5e456a24cdfb44a81c4b2c3e";
    public const string TwoFGMNodeId = "5e456a24cdfb44a81c4b2c3f";
    public const string ThreeFGANodeId = "5e456a24cdfb44a81c4b2c40";
    public const string ThreeFGmNodeId = "5e456a24cdfb44a81c4b2c41";
    public const string ThreeFGMNodeId = "5e456a24cdfb44a81c4b2c42";
    /// <summary>
    /// The FT group follows the same A, m, M case pattern, so check the case of the last letter
    /// when picking a constant.
    /// </summary>
    public const string FTANodeId = "5e456a24cdfb44a81c4b2c43";
    public const string FTmNodeId = "5e456a24cdfb44a81c4b2c44";
    public const string FTMNodeId = "5e456a24cdfb44a81c4b2c45";

    // Transition group
    public const string TransitionOffenseNodeId = "5e456a24cdfb44a81c4b2c18";
    /// <summary>
    /// TransitionNodeId holds the group id, kept apart from the offense and turnover members of the
    /// group.
    /// </summary>
    public const string TransitionTurnoverNodeId = "5e456a24cdfb44a81c4b2c19";
    public const string TransitionNodeId = "5e456a24cdfb44a81c4b2c52";

    /// <summary>
    /// A hierarchy-level id placed among node ids.
    /// </summary>
    public const string PlayTypeHierarchyId = "5e456a28663c6b5fc446a61e";

    // Box score leaves not covered by top-level constants
    public const string AssistNodeId = "5e456a24cdfb44a81c4b2c49";
    public const string StealNodeId = "5e456a24cdfb44a81c4b2c4b";
    public const string BlockNodeId = "5e456a24cdfb44a81c4b2c4c";
    public const string BlockedAttemptNodeId = "5e456a24cdfb44a81c4b2c4d";
    public const string FoulCommittedNodeId = "5e456a24cdfb44a81c4b2c50";
    /// <summary>
    /// Holds the same string as StealNodeId. Both as case labels in one switch would not compile,
    /// and a dictionary keyed by these values holds a single entry for the two.
    /// </summary>
    public const string StolenPossessionNodeId = "5e456a24cdfb44a81c4b2c4b"; // alias of StealNodeId
    /// <summary>
    /// Box score leaf, separate from the transition turnover id above.
    /// </summary>
    public const string TurnoverNodeId = "5e456a24cdfb44a81c4b2c46";
    public const string DefReboundNodeId = "5e456a24cdfb44a81c4b2c48";
    public const string OffReboundNodeId = "5e456a24cdfb44a81c4b2c47";

    // Play Calls perspective — sub-category nodes
    public const string ManNodeId = "5e456a24cdfb44a92d5c3d55";
    public const string ZoneNodeId = "5e456a24cdfb44a92d6d4e56";
    public const string PostNodeId = "5e456a24cdfb44a81c4b2c27";
    public const string PostSingleNodeId = "5e456a24cdfb44a81c4b2c28";
    public const string PostHardDoubleNodeId = "5e456a24cdfb44a81c4b2c29";
    public const string PostCommitNodeId = "5e456a24cdfb44a81c4b2c2a";
    public const string OutOfBoundsAllNodeId = "5e456a24cdfb44a81c4b2c1f";
    /// <summary>
    /// Out-of-bounds roots and leaves have separate constants, so callers choose the level they
    /// need.
    /// </summary>
    public const string SOBRootNodeId = "5e456a24cdfb44a81c4b2c20";
    public const string SOBLeafNodeId = "5e456a24cdfb44a81c4b2c23";
    public const string EOBRootNodeId = "5e456a24cdfb44a81c4b2c21";
    public const string EOBLeafNodeId = "5e456a24cdfb44a81c4b2c24";
    /// <summary>
    /// Sits among the out-of-bounds ids but has no root and leaf pair.
    /// </summary>
    public const string ATONodeId = "5e456a24cdfb44a81c4b2c22";
    public const string LiveFreeThrowNodeId = "5e456a24cdfb44a81c4b2c26";
    public const string CutNodeId = "5e456a24cdfb44a81c4b2c36";

    // Play Calls top-level container ids
    public const string OffenseNodeId = "5e456a24cdfb44a81c4b2c0d";
    /// <summary>
    /// Container ids, distinct from the leaf ids around them.
    /// </summary>
    public const string DefenseNodeId = "5e456a24cdfb44a81c4b2c0e";
    public const string PlayCallNodeId = "5e456a24cdfb44a81c4b2c0c";

    // Play Calls leaf nodes not in the top-level group
    public const string IsoNodeId = "5e456a24cdfb44a81c4b2c30";
    /// <summary>
    /// Iso has a root plus single and commit variants, matching the post group's naming.
    /// </summary>
    public const string IsoSingleNodeId = "5e456a24cdfb44a81c4b2c31";
    public const string IsoCommitNodeId = "5e456a24cdfb44a81c4b2c32";
    public const string SpotUpNodeId = "5e456a24cdfb44a81c4b2c35";
}
