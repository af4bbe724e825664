using Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase;

/// <summary>
/// Matrix node for a player value, matching tags from a set of player hierarchies by
/// case-insensitive text equal to Header. It always passes true as the editable flag to the base,
/// and it keeps a settable team name.
/// </summary>
public class MatrixEditFilterByPlayerNodeIdTagPerspectiveNode(
    string header, 
    string[] playerHierarchyIds, 
    string textIndex,
    string teamName) : MatrixEditTagOrderedPerspectiveNode(header, textIndex, true, null)
{
    private readonly string[] _playerHierarchyIds = playerHierarchyIds;
    public string TeamName { get; set; } = teamName;
    /// <summary>
    /// Overridden to true for this node type only; the other nodes shown do not override it.
    /// </summary>
    public override bool MatchSingleSportTagPerClip => true;

    public override bool IsTagIncludedInThisNode(EventTag tag)
    {
        if (tag is SportEventTag sportEventTag)
        {
            // With && above ||, a sport tag whose PlayerTagText equals Header ignoring case
            // matches even from a hierarchy outside the player set.
            return
                _playerHierarchyIds.Contains(sportEventTag.TagHierarchyId) 
                && string.Compare(sportEventTag.Text, Header, StringComparison.OrdinalIgnoreCase) == 0
                || 
                    string.Compare(sportEventTag.PlayerTagText, Header, StringComparison.OrdinalIgnoreCase) == 0;
        }
        // Non-sport tags need both membership in the player hierarchies and a case-insensitive
        // text match with Header.
        return 
            _playerHierarchyIds.Contains(tag.TagHierarchyId) 
            && string.Compare(tag.Text, Header, StringComparison.OrdinalIgnoreCase) == 0; 
    }
}
