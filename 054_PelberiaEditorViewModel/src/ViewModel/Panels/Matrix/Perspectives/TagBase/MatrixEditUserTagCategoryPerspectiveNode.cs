/*
 * A node that collects user tags belonging to one category.
 */
using Pelberia.Client.Controls.Timeline.Primitives;
using Pelberia.Editor.ViewModel.Extensions;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase
{
    public class MatrixEditUserTagCategoryPerspectiveNode : MatrixEditTagOrderedPerspectiveNode
    {
        public string Category { get; }

        /// <summary>
        /// The category lowered in the current culture serves as the text index.
        /// </summary>
        public MatrixEditUserTagCategoryPerspectiveNode(string category) : base(category, category.ToLower(),
            true)
        {
            Category = category;
            RowStyle = new MatrixRowStyleData(RowFillVariant.Default, true);
        }

        public override bool IsTagIncludedInThisNode(EventTag tag)
        {
            // A user tag matches when its text can be split into a category and a name, and that
            // category equals Category ignoring case.
            return tag.IsUserTag && UserTagPrefixedName.TryGetCategoryAndName(tag.Text, out var category, out _) &&
                   string.Equals(Category, category, System.StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
