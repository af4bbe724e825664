/*
 * Decides when two event tags count as the same tag, for hash-based sets and Distinct calls.
 * Equals and GetHashCode follow one scheme: hierarchy id and text always count, team and player
 * text count when the constructor flag is set, and node id counts unless the tag's hierarchy in
 * the supplied list is editable.
 */
namespace Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy
{
    using System.Collections.Generic;
    using System.Linq;
    using LanvaLix.Tagging;

    public class DistinctTagComparer : IEqualityComparer<EventTag>
    {
        /// <summary>
        /// May be null; then no hierarchy is found, and node ids are always compared.
        /// </summary>
        private IEnumerable<TagHierarchy> _allHierarchies;
        private bool _compareSportTagData;

        public DistinctTagComparer(IEnumerable<TagHierarchy> allHierarchies, bool compareSportTagData = false)
        {
            this._allHierarchies = allHierarchies;
            this._compareSportTagData = compareSportTagData;
        }

        /// <summary>
        /// The hierarchy may be picked by either tag's hierarchy id. For two tags with hierarchy H,
        /// text "Goal" and node ids 1 and 2, the result is equal when H is editable and unequal
        /// otherwise, including when H is not in the list.
        /// </summary>
        public bool Equals(EventTag sourceTag, EventTag destinationTag)
        {
            if (sourceTag == null && destinationTag == null)
            {
                return true;
            }
            else if (sourceTag == null || destinationTag == null)
            {
                return false;
            }

            var hierarchy = this._allHierarchies?.FirstOrDefault(h => h.Id == sourceTag.TagHierarchyId || h.Id == destinationTag.TagHierarchyId);

            var isEqual = string.CompareOrdinal(sourceTag.TagHierarchyId, destinationTag.TagHierarchyId) == 0 && string.CompareOrdinal(sourceTag.Text, destinationTag.Text) == 0;
            if (this._compareSportTagData)
            {
                // A tag that is not a SportEventTag yields null on both sides here, so two plain
                // tags still match on these fields.
                isEqual = isEqual && string.CompareOrdinal((sourceTag as SportEventTag)?.TeamTagText, (destinationTag as SportEventTag)?.TeamTagText) == 0 && string.CompareOrdinal((sourceTag as SportEventTag)?.PlayerTagText, (destinationTag as SportEventTag)?.PlayerTagText) == 0;
            }

            if (hierarchy?.IsEditable == true)
            {
                return isEqual;
            }

            return isEqual && string.CompareOrdinal(sourceTag.NodeId, destinationTag.NodeId) == 0;
        }

        public int GetHashCode(EventTag tag)
        {
            if (tag == null)
            {
                return -1;
            }

            // Tags with neither a hierarchy nor a node hash on their text alone.
            if (string.IsNullOrEmpty(tag.TagHierarchyId) && string.IsNullOrEmpty(tag.NodeId))
            {
                return (tag.Text ?? string.Empty).GetHashCode();
            }

            var returnValue = (tag.TagHierarchyId ?? string.Empty).GetHashCode() ^ (tag.Text ?? string.Empty).GetHashCode();
            if (this._compareSportTagData)
            {
                returnValue = returnValue ^ ((tag as SportEventTag)?.TeamTagText ?? string.Empty).GetHashCode() ^ ((tag as SportEventTag)?.PlayerTagText ?? string.Empty).GetHashCode();
            }

            // Uses only this tag's own hierarchy; a missing list or an unknown hierarchy counts as
            // not editable, so the node id is mixed in.
            if (!(this._allHierarchies?.FirstOrDefault(h => h.Id == tag.TagHierarchyId)?.IsEditable ?? false))
            {
                returnValue = returnValue ^ (tag.NodeId ?? string.Empty).GetHashCode();
            }

            return returnValue;
        }
    }
}
