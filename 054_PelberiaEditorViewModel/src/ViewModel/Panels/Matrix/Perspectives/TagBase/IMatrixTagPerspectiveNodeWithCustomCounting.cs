/*
 * Lets a node compute its own displayed count from a set of tags, possibly null, and decide
 * whether a clip-count tooltip shows.
 */
using System.Collections.Generic;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase
{
    public interface IMatrixTagPerspectiveNodeWithCustomCounting
    {
        decimal? GetVisualCount(IEnumerable<EventTag> tags);
        bool DisplayClipsCountTooltip { get; }
    }
}
