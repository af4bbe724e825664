/*
 * Builds range-and-pitch-kind expressions for one double-valued pitch-type group, for use by the
 * pitch-type converters' group overloads.
 */
using System.Linq;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataFilters.Expressions;

internal static class PitchTypeFilterDoubleExpressionConverter
{
    internal static string GetPitchTypeDoubleExpression(string keyword, PitchTypeFilterFacetGroup<double> group)
    {
        var pitchTypesExp = string.Empty;
        // The multi-type pitchkind list is built once and reused inside every range clause below.
        if (group.PitchType.HasMultiplePitchTypeValues())
        {
            var array = group.PitchType.ToPitchTypes().Cast<int>().ToArray();
            pitchTypesExp = DataFilterStringExpression.Build<int>("pitchkind", array);
        }
        // When no range is non-empty, the group filters on pitch kind alone.
        if (!group.AllFacets.Cast<RangeFilterFacet<double>>().Where((RangeFilterFacet<double> r) => !r.IsEmpty).Any())
        {
            return GetPitchTypeExp(group, pitchTypesExp);
        }
        // Each non-empty range becomes a bracketed clause: keyword >= Minimum, keyword <= Maximum,
        // and the pitch-kind clause. Two ranges give two such brackets joined by or.
        return DataFilterStringExpression.Or(from f in @group.AllFacets.Cast<RangeFilterFacet<double>>()
            where !f.IsEmpty
            select DataFilterStringExpression.InBracketsSafe(DataFilterStringExpression.And(DataFilterStringExpression.Build(keyword, f.Minimum, CompareOptions.GreaterOrEqual), DataFilterStringExpression.Build(keyword, f.Maximum, CompareOptions.LessOrEqual), GetPitchTypeExp(@group, pitchTypesExp))));
    }

    private static string GetPitchTypeExp(PitchTypeFilterFacetGroup<double> group, string pitchTypesExp)
    {
        // A non-empty list from the multi-type case wins; otherwise the single PitchType is
        // compared as an int.
        if (!string.IsNullOrEmpty(pitchTypesExp))
        {
            return pitchTypesExp;
        }
        return DataFilterStringExpression.Build("pitchkind", (int)group.PitchType, CompareOptions.Equal);
    }
}
