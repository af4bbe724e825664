/*
 * Abstract base that turns a tagging report into a tree of grid rows. It creates one root row per
 * default-stage tag entry, each with children built from that tag's extra rows. Subclasses choose
 * the row classes through the two abstract hooks and may override how root models and children are
 * built. After building, the root list is passed to RowUtils before it is returned.
 */
using TelvaRia.Core.Extensions;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.DataPanel.Games;
using TelvaRia.Data;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.Reporting;
using System.Collections.Generic;
using System.Linq;
using TelvaRia.Model.Games;

namespace TelvaRia.Core.ViewModels.ReportGrid
{
    /// <summary>
    /// Reports creator, that creates Report Table, maintaining tree structure of expressions
    /// from root to shot type expression level
    /// </summary>
    public abstract class ReportLineViewModelFactory : IReportLineViewModelFactory
    {
        protected abstract IReportRow CreateRootRow(TagReport tagReportModel, TagPlaceholder tagPlaceholder, ReportExpression reportExpression);

        protected abstract IReportRow CreateChildRow(IReportRow parentRow, TagReport tagReportModel, TagPlaceholder tagPlaceholder);

        /// <summary>
        /// The list is built in full before UpdateRootRowsIfSingleChildGroup receives it, so that
        /// call sees every root with its children already attached.
        /// </summary>
        public virtual IEnumerable<IReportRow> CreateRootRows(TaggingReport sourceReport)
        {
            var result = new List<IReportRow>(CreateRootRowsInternal(sourceReport));

            RowUtils.UpdateRootRowsIfSingleChildGroup(result);

            return result;
        }

        public EmptyReportLineViewModel CreateEmptyRow(TagPlaceholder tag)
        {
            return new EmptyReportLineViewModel(tag);
        }

        protected IEnumerable<IReportRow> CreateRootRowsInternal(TaggingReport sourceReport)
        {
            var result = new List<IReportRow>();

            // Roots follow the enumeration order of this sequence; an empty sequence yields an
            // empty list.
            IEnumerable<KeyValuePair<TagPlaceholder, List<CustomReport>>> defaultStageTagReports = sourceReport.GetDefaultStageTagReports();

            foreach (KeyValuePair<TagPlaceholder, List<CustomReport>> sourceReportRow in defaultStageTagReports)
            {
                ReportExpression expression = sourceReportRow.Key.ReportExpression;
                TagReport tagReportRow = CreateRootRowModel(sourceReport, sourceReportRow);

                IEnumerable<CustomReport> nestedRows = sourceReport.GetExtraRows(sourceReportRow.Key);

                IReportRow rootRow = CreateRootRow(tagReportRow, sourceReportRow.Key, expression);
                // Children are created after the root so that each child can be given its parent
                // row.
                rootRow.Children = GetChildrenForRootRow(nestedRows, rootRow, sourceReportRow.Key);

                result.Add(rootRow);
            }

            return result;
        }

        /// <summary>
        /// The root model comes from the report's root row for the tag, not from the list paired
        /// with the tag in the entry.
        /// </summary>
        protected virtual TagReport CreateRootRowModel(TaggingReport sourceReport, KeyValuePair<TagPlaceholder, List<CustomReport>> sourceReportRow)
        {
            CustomReport sourceRow = sourceReport.GetRootRow(sourceReportRow.Key);

            TagReport result = ModelBuilder.GetTagReport(sourceRow);

            return result;
        }

        protected virtual IEnumerable<IReportRow> GetChildrenForRootRow(IEnumerable<CustomReport> nestedRows, IReportRow parentRow, TagPlaceholder expression)
        {
            TagReport[] source = nestedRows
                .Select(ModelBuilder.GetTagReport)
                .ToArray();

            // Both steps are materialized with ToArray, so each nested row produces one child
            // object. Enumerating Children again returns the same instances instead of creating
            // new ones.
            return source.Select(nestedRow => CreateChildRow(parentRow, nestedRow, expression)).ToArray();
        }
    }
}
