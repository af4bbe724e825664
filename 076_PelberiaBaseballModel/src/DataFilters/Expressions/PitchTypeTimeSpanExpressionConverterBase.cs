/*
 * Builds expressions for pitch-type filters whose range values are TimeSpans. The public
 * GetExpression ORs together one expression per selected, non-empty facet group. Each group
 * becomes either a bare pitch-kind term or an OR of bracketed ranges, where each range is an AND
 * of keyword ≥ min, keyword ≤ max and the pitch-kind term. Subclasses supply the keyword and may
 * override how the range ends are written as text.
 */
using System.Collections;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataFilters.Expressions
{
    internal abstract class PitchTypeTimeSpanExpressionConverterBase<TFilter> : IDataFilterExpressionConverter<TFilter, DataFilterStringExpression>
        where TFilter : PitchTypeFilterBase<TimeSpan>
    {
        protected abstract string ExpressionKeyword { get; }

        public DataFilterStringExpression GetExpression(TFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
        {
            // Facet groups that are unselected or empty are dropped before any text is built.
            ModelContract.RequiresArgumentNotNull(filter != null, nameof(filter));

            return DataFilterStringExpression.Or(filter.FacetGroups
                .Cast<PitchTypeFilterFacetGroup<TimeSpan>>()
                .Where(g => g.IsSelected && !g.IsEmpty)
                .Select(GetExpression), false);
        }

        protected string GetExpression(PitchTypeFilterFacetGroup<TimeSpan> group)
        {
            return GetExpression(ExpressionKeyword, group);
        }

        private string GetExpression(string keyword, PitchTypeFilterFacetGroup<TimeSpan> group)
        {
            string pitchTypesExp = string.Empty;

            // A group that stands for several pitch types is written as a pitchkind list.
            // Otherwise pitchTypesExp stays empty, and GetPitchTypeExp falls back to a single
            // equality on the group's own pitch type value.
            if (group.PitchType.HasMultiplePitchTypeValues())
            {
                var pitchTypes = group.PitchType.ToPitchTypes().Cast<int>().ToArray();
                pitchTypesExp = ExpressionKeywords.PitchKind.Build(pitchTypes);
            }

            //No min/max -> Pitch Type Only
            if (!group.AllFacets.Cast<RangeFilterFacet<TimeSpan>>().Where(r => !r.IsEmpty).Any())
            {
                return GetPitchTypeExp(group, pitchTypesExp);
            }

            return DataFilterStringExpression.Or(
                group.AllFacets.Cast<RangeFilterFacet<TimeSpan>>()
                .Where(r => !r.IsEmpty)
                .Select(f =>
                {
                    // Both bounds are inclusive. Each range repeats the pitch-kind term, so every
                    // bracketed alternative stands alone inside the outer Or.
                    return
                    (
                        DataFilterStringExpression.And
                        (
                            keyword.Build(TimeSpanMinFormat(f), CompareOptions.GreaterOrEqual),
                            keyword.Build(TimeSpanMaxFormat(f), CompareOptions.LessOrEqual),
                            GetPitchTypeExp(group, pitchTypesExp)
                        ).InBracketsSafe()
                    );
                }),
            false);
        }

        private static string GetPitchTypeExp(PitchTypeFilterFacetGroup<TimeSpan> group, string pitchTypesExp)
        {
            if (!string.IsNullOrEmpty(pitchTypesExp))
            {
                return pitchTypesExp;
            }
            else
            {
                return ExpressionKeywords.PitchKind.Build((int)group.PitchType, CompareOptions.Equal);
            }
        }

        protected virtual string TimeSpanMinFormat(RangeFilterFacet<TimeSpan> f)
        {
            // Example: a minimum of 1 h 30 min 45 s gives "01:30:00". Only hours and minutes are
            // formatted, so the seconds and any whole days of the span are dropped.
            return f.Minimum.ToString(@"hh\:mm") + ":00"; //Seconds required
        }

        protected virtual string TimeSpanMaxFormat(RangeFilterFacet<TimeSpan> f)
        {
            return f.Maximum.ToString(@"hh\:mm") + ":00"; //Seconds required
        }
    }
}
