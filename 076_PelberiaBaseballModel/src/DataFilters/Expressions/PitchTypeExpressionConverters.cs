/*
 * Converts pitch-type filters into expressions that OR one clause per selected, non-empty facet
 * group, each clause tying a measurement range to a pitch kind. The base class walks the groups
 * and calls the protected GetExpression(group) overload for each one. Subclasses set the
 * measurement keyword, and those in this file also replace that overload. The base overload pairs
 * a velocity range with the pitch kind, whereas every subclass here sends the group to
 * PitchTypeFilterDoubleExpressionConverter instead.
 */
using System.Linq;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataFilters.Expressions;

/// <summary>
/// Restricted to filters over double-valued pitch-type groups, which is what allows the groups to
/// be cast to PitchTypeFilterFacetGroup&lt;double&gt;.
/// </summary>
internal abstract class PitchTypeExpressionConverterBase<TFilter> : IDataFilterExpressionConverter<TFilter, DataFilterStringExpression>
    where TFilter : PitchTypeFilterBase<double>
{
    /// <summary>
    /// Measurement name used as the left side of each range condition; it is read by whichever
    /// group overload runs.
    /// </summary>
    protected abstract string ExpressionKeyword { get; }

    public DataFilterStringExpression GetExpression(TFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        ModelContract.RequiresArgumentNotNull(filter != null, "filter");
        // Groups that are unselected or empty are skipped before any text is built, so a selected
        // group with no values adds no clause.
        var itemsExp = DataFilterStringExpression.Or(from g in filter.FacetGroups.Cast<PitchTypeFilterFacetGroup<double>>()
            where g.IsSelected && !g.IsEmpty
            select GetExpression(g));
        return (DataFilterStringExpression)itemsExp;
    }

    /// <summary>
    /// This overload is told apart from the public one by its parameter type. Its range part comes
    /// from VelocityRangeFilterExpressionConverter, using this class's keyword.
    /// </summary>
    protected virtual string GetExpression(PitchTypeFilterFacetGroup<double> group)
    {
        var expression = VelocityRangeFilterExpressionConverter.GetExpression(ExpressionKeyword, group);
        var pitchTypeExpression = string.Empty;
        // A group that stands for several pitch types lists them all under pitchkind; a single
        // type is compared by its int value for equality.
        if (group.PitchType.HasMultiplePitchTypeValues())
        {
            var array = group.PitchType.ToPitchTypes().Cast<int>().ToArray();
            pitchTypeExpression = DataFilterStringExpression.Build<int>("pitchkind", array);
        }
        else
        {
            pitchTypeExpression = DataFilterStringExpression.Build("pitchkind", (int)group.PitchType, CompareOptions.Equal);
        }
        // Both parts are ANDed, so a pitch must be in range and also of a listed kind.
        return DataFilterStringExpression.And(expression, pitchTypeExpression);
    }
}

/// <summary>
/// Effective-velocity ranges are matched against effectivespeed through the shared double-range
/// helper, not through the base velocity path.
/// </summary>
internal sealed class PitchTypeEffectiveVelocityExpressionConverter : PitchTypeExpressionConverterBase<PitchTypeEffectiveVelocityFilter>
{
    protected override string ExpressionKeyword => "effectivespeed";

    /// <summary>
    /// This override replaces the base velocity path; the six classes below repeat the same
    /// override and differ only in keyword.
    /// </summary>
    protected override string GetExpression(PitchTypeFilterFacetGroup<double> group)
    {
        return PitchTypeFilterDoubleExpressionConverter.GetPitchTypeDoubleExpression(ExpressionKeyword, group);
    }
}

internal sealed class PitchTypeExtensionFeetExpressionConverter : PitchTypeExpressionConverterBase<PitchTypeExtensionFeetFilter>
{
    protected override string ExpressionKeyword => "extensionfeet";

    protected override string GetExpression(PitchTypeFilterFacetGroup<double> group)
    {
        return PitchTypeFilterDoubleExpressionConverter.GetPitchTypeDoubleExpression(ExpressionKeyword, group);
    }
}

internal sealed class PitchTypeHomePlateSpeedExpressionConverter : PitchTypeExpressionConverterBase<PitchTypeHomePlateSpeedFilter>
{
    protected override string ExpressionKeyword => "pitchhomeplatespeed";

    protected override string GetExpression(PitchTypeFilterFacetGroup<double> group)
    {
        return PitchTypeFilterDoubleExpressionConverter.GetPitchTypeDoubleExpression(ExpressionKeyword, group);
    }
}

internal sealed class PitchTypeHorizontalApproachAngleExpressionConverter : PitchTypeExpressionConverterBase<PitchTypeHorizontalApproachAngleFilter>
{
    protected override string ExpressionKeyword => "horizontalapproachangle";

    protected override string GetExpression(PitchTypeFilterFacetGroup<double> group)
    {
        return PitchTypeFilterDoubleExpressionConverter.GetPitchTypeDoubleExpression(ExpressionKeyword, group);
    }
}

internal sealed class PitchTypeHorizontalBreakExpressionConverter : PitchTypeExpressionConverterBase<PitchTypeHorizontalBreakFilter>
{
    protected override string ExpressionKeyword => "breakx";

    protected override string GetExpression(PitchTypeFilterFacetGroup<double> group)
    {
        return PitchTypeFilterDoubleExpressionConverter.GetPitchTypeDoubleExpression(ExpressionKeyword, group);
    }
}

internal sealed class PitchTypeHorizontalReleaseAngleExpressionConverter : PitchTypeExpressionConverterBase<PitchTypeHorizontalReleaseAngleFilter>
{
    protected override string ExpressionKeyword => "releasehorizontalangle";

    protected override string GetExpression(PitchTypeFilterFacetGroup<double> group)
    {
        return PitchTypeFilterDoubleExpressionConverter.GetPitchTypeDoubleExpression(ExpressionKeyword, group);
    }
}

internal sealed class PitchTypeInducedVerticalBreakExpressionConverter : PitchTypeExpressionConverterBase<PitchTypeInducedVerticalBreakFilter>
{
    protected override string ExpressionKeyword => "breakinchesverticalinduced";

    protected override string GetExpression(PitchTypeFilterFacetGroup<double> group)
    {
        return PitchTypeFilterDoubleExpressionConverter.GetPitchTypeDoubleExpression(ExpressionKeyword, group);
    }
}
