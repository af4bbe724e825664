/*
 * Accumulates ReportExpressionDescriptor pairs, each an events expression and a pbps expression,
 * made by appending group clauses to two overall expressions. Callers chain the Add methods, which
 * append to one internal list, then call Build to take a snapshot. Team grouping and the optional
 * additional column are added to every clause under their conditions. A side whose overall
 * expression is null or empty comes out as null in every descriptor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelvaRia.Core.Extensions;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Core.Services.Reporting
{
    public class ExpressionsBatchBuilder
    {
        private readonly bool _groupByTeam;
        private readonly string _overallEventsExpression;

        private readonly string _overallPbpsExpression;
        private readonly string _additionalGrouping;
        /// <summary>
        /// Entries keep the order of the Add calls.
        /// </summary>
        private readonly List<ReportExpressionDescriptor> _expressionsBatch = new();

        /// <summary>
        /// Team grouping is switched on only when the pbps expression is non-empty; the
        /// four-argument overload lets the caller choose it directly.
        /// </summary>
        public ExpressionsBatchBuilder(string overallEventsExpression, string overallPbpsExpression, string additionalGrouping) 
            : this(overallEventsExpression, overallPbpsExpression, !string.IsNullOrEmpty(overallPbpsExpression), additionalGrouping)
        {
        }

        public ExpressionsBatchBuilder(string overallEventsExpression, string overallPbpsExpression, bool groupByTeam, string additionalGrouping)
        {
            _overallEventsExpression = overallEventsExpression;
            _overallPbpsExpression = overallPbpsExpression;
            _groupByTeam = groupByTeam;
            _additionalGrouping = additionalGrouping;
        }

        /// <summary>
        /// ToArray copies the list, so descriptors added after Build do not appear in an earlier
        /// result.
        /// </summary>
        public IReadOnlyCollection<ReportExpressionDescriptor> Build() => _expressionsBatch.ToArray();

        public ExpressionsBatchBuilder AddRootExpression()
        {
            // Starts from an empty set and adds "team" and the additional grouping under their
            // conditions; with neither, no group clause is appended.
            var groupings = new string[] {}.UnionConditionally("team", _groupByTeam)
                .UnionConditionally(_additionalGrouping, _additionalGrouping != null)
                .ToArray();

            if (groupings.Any())
            {
                var groupClause = groupings.ToGroupClause();

                _expressionsBatch.Add(GetReportExpressionDescriptor(_overallEventsExpression + " " + groupClause,
                                                                    _overallPbpsExpression + " " + groupClause));
            }
            else
            {
                // Null overall expressions become empty strings here, but
                // GetReportExpressionDescriptor still turns an empty side into null.
                _expressionsBatch.Add(GetReportExpressionDescriptor(_overallEventsExpression ?? "",
                                                                    _overallPbpsExpression  ?? ""));
            }
            
            return this;
        }

        public ExpressionsBatchBuilder AddPlayersGroupingExpression(bool defensive, params ExpressionGrouping[] groupings)
        {
            // An empty groupings array is rejected with InvalidOperationException before any
            // descriptor is added.
            if (!groupings.Any())
            {
                throw new InvalidOperationException("No groupings provided.");
            }

            var eventsGroupClause = groupings.Select(g => g.ToColumnName(defensive))
                .UnionConditionally("team", _groupByTeam)
                .UnionConditionally(_additionalGrouping, _additionalGrouping != null).ToGroupClause();

            // The pbps clause asks for numeric player ids while the events clause above uses the
            // default column names, so the two sides of one descriptor can group by different
            // columns for the same grouping.
            var pbpsGroupClause = groupings.Select(g => g.ToColumnName(defensive, useNumericPlayerId: true))
                .UnionConditionally("team", _groupByTeam)
                .UnionConditionally(_additionalGrouping, _additionalGrouping != null).ToGroupClause();

            _expressionsBatch.Add(GetReportExpressionDescriptor(
                                      _overallEventsExpression + " " + eventsGroupClause,
                                      _overallPbpsExpression + " " + pbpsGroupClause));

            return this;
        }

        public ExpressionsBatchBuilder AddExpressionsForPlayTypesWithGrouping(bool defensive, int maxGroupingLevel, ExpressionGrouping playerGrouping,
            params ExpressionGrouping[] playTypeAdditionalGroupings)
        {
            // The loop bound is inclusive: maxGroupingLevel 2 runs levels 0, 1 and 2 and adds six
            // descriptors, two per level. A negative level adds none.
            for (var i = 0; i <= maxGroupingLevel; i++)
            {
                // Union drops duplicate column names, so an additional grouping equal to a
                // play-type or team column appears once.
                var playTypeGroupings = ReportExpressionExtensions.GetPlayTypesGroupNames(i)
                    .Union(playTypeAdditionalGroupings.Select(g => g.ToColumnName(defensive)))
                    .UnionConditionally("team", _groupByTeam)
                    .UnionConditionally(_additionalGrouping, _additionalGrouping != null)
                    .ToList();

                var itemGroupings = playTypeGroupings.Concat(new[] {playerGrouping.ToColumnName(defensive)});

                // Each level yields one descriptor grouped by play types only and one also grouped
                // by the player column. Both wrap the overall events expression in parentheses and
                // pass no pbps expression, so their pbps side is null.
                _expressionsBatch.Add(GetReportExpressionDescriptor($"( {_overallEventsExpression} ) " + playTypeGroupings.ToGroupClause()));
                _expressionsBatch.Add(GetReportExpressionDescriptor($"( {_overallEventsExpression} ) " + itemGroupings.ToGroupClause()));
            }

            return this;
        }

        /// <summary>
        /// Checks the builder's overall expressions, not the arguments, because the arguments
        /// already carry appended group clauses and are not empty.
        /// </summary>
        private ReportExpressionDescriptor GetReportExpressionDescriptor(string eventsExpression, string pbpsExpression = null)
        {
            return new ReportExpressionDescriptor(
                string.IsNullOrEmpty(_overallEventsExpression) ? null : eventsExpression, 
                string.IsNullOrEmpty(_overallPbpsExpression) ? null : pbpsExpression);
        }
    }
}
