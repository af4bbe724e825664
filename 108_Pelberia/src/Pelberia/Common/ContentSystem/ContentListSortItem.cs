/*
 * Records the old title and sibling index of a list entry, plus the unique ID of the viewer that
 * replaces it.
 */
namespace Pelberia.Common.ContentSystem
{
    public class ContentListSortItem
    {
        public string OldTitle;
        public int OldIndex;
        public string NewUniqueId;
    }
}
