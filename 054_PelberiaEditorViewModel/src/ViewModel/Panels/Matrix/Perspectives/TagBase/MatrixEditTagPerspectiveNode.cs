/*
 * The base node for tag-based matrix perspectives. It decides which event tags fall into a row or
 * column. It also formats cell values, and carries column width, enabled state, a tooltip and
 * total-row flags that subclasses override.
 */
using static Pelberia.Client.Controls.Timeline.Style;
using Pelberia.Editor.ViewModel.Matrix;
using LanvaLix.Tagging;
using System.Globalization;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase
{
    public abstract class MatrixEditTagPerspectiveNode
        : MatrixBasePerspectiveNode,
            ICustomisableMatrixTagPerspectiveNode,
            ICustomizableMatrixNodeTooltip
    {
        public int ColumnWidth { get; protected set; } = Sizing.Matrix.ColumnWidth;

        public virtual bool IsEnabled { get; protected set; } = true;

        /// <summary>
        /// The tooltip is only set through this constructor. The single-argument one leaves it
        /// null.
        /// </summary>
        protected MatrixEditTagPerspectiveNode(string header, string columnTooltip = null) : base(header)
        {
            Tooltip = columnTooltip;
        }

        protected MatrixEditTagPerspectiveNode(string header) : base(header)
        {
        }

        public virtual bool MatchSingleSportTagPerClip => false;

        public abstract bool IsTagIncludedInThisNode(EventTag tag);

        public virtual string FormatAsString(decimal? value)
        {
            // Only positive values are shown, formatted in the current culture. For example, 3
            // gives "3", while null, 0 or a negative value give an empty cell.
            return value is > 0 ? value.Value.ToString(CultureInfo.CurrentCulture) : string.Empty;
        }

        public string Tooltip { get; }

        public virtual bool IsTotalRow => false;

        public virtual bool IsIgnoredInTotalRow => false;
    }
}
