using static System.ModelContract;
using Pelberia.Common;
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataFilters.BaserunnerMovement;

/// <summary>
/// Provides functionality to convert baserunner movement filter criteria into a data filter string expression for use
/// in baseball data queries.
/// </summary>
/// <remarks>The converter translates the state of a BaserunnerMovementFilter into a string expression
/// compatible with the system's data filtering engine. Use this class when you need to build dynamic queries based on
/// baserunner movement criteria, such as filtering play-by-play data for specific on-base scenarios. The result can be
/// used to retrieve events matching the specified movement filter settings.</remarks>
public sealed class BaserunnerMovementExpressionConverter :
    IDataFilterExpressionConverter<BaserunnerMovementFilter, DataFilterStringExpression>
{
    /// <summary>
    /// Converts the specified baserunner movement filter into a data filter string expression.
    /// </summary>
    /// <param name="filter">The baserunner movement filter to convert. Must not be <see langword="null"/>.</param>
    /// <param name="context">The context that determines how the filter expression should be generated. Defaults to <see
    /// cref="FilterExpressionContext.Default"/>.</param>
    /// <returns>A <see cref="DataFilterStringExpression"/> representing the filter expression derived from the specified filter.</returns>
    public DataFilterStringExpression GetExpression(
        BaserunnerMovementFilter filter, FilterExpressionContext context = default)
    {
        RequiresArgumentNotNull(filter is not null, nameof(filter));

        // An empty safe or out half is dropped; if both halves are empty the result is an empty
        // string.
        return DataFilterStringExpression.Or([GetExpression(filter.BaserunnerMovementSafe), GetExpression(filter.BaserunnerMovementOut)]);
    }

    /// <summary>
    /// Converts the specified baserunner movement filter into a data filter string expression for use in queries or
    /// filtering operations.
    /// </summary>
    /// <param name="filter">The baserunner movement filter to convert. Cannot be null.</param>
    /// <returns>A string containing the data filter expression that represents the specified filter.</returns>
    public static string GetExpression(BaserunnerMovementFilter.BaserunnerMovementSafeFilter filter) =>
        DataFilterStringExpression.Or(
            filter.AllFacets.Cast<ISelectableModel<BaserunnerMovementSafeOption>>()
                .Where(facet => facet.IsSelected)
                .Select(facet => GetExpression(facet.Model)).ToArray()
        );

    /// <summary>
    /// Converts a baserunner movement safe option value to its corresponding data filter expression string.
    /// </summary>
    /// <param name="value">The baserunner movement safe option to convert. Must be a defined value of the BaserunnerMovementSafeOption
    /// enumeration.</param>
    /// <returns>A string containing the data filter expression that represents the specified baserunner movement safe option.</returns>
    /// <exception cref="NotSupportedException">Thrown if the specified value is not recognized as a valid BaserunnerMovementSafeOption.</exception>
    public static string GetExpression(BaserunnerMovementSafeOption value) => value switch
    {
        BaserunnerMovementSafeOption.AdvanceOnThrow =>
            DataFilterStringExpression.Match("allmovements", DataFilterStringExpression.Build("runtype", CompareOptions.In, 68)),
        BaserunnerMovementSafeOption.DefensiveIndifference =>
            DataFilterStringExpression.Match("allmovements", DataFilterStringExpression.Build("runtype", CompareOptions.In, 11)),
        BaserunnerMovementSafeOption.StolenBase =>
            DataFilterStringExpression.Match("allmovements", DataFilterStringExpression.Build("runtype", CompareOptions.In, 50, 51, 52)),
        BaserunnerMovementSafeOption.StolenBaseError =>
            DataFilterStringExpression.Match("allmovements", DataFilterStringExpression.Build("runtype", CompareOptions.In, 69, 70, 71)),
        BaserunnerMovementSafeOption.PickoffStolenBase =>
            DataFilterStringExpression.Match("allmovements", DataFilterStringExpression.Build("runtype", CompareOptions.In, 74, 75, 76)),
        BaserunnerMovementSafeOption.PassedBall =>
            DataFilterStringExpression.Match("allmovements", DataFilterStringExpression.Build("runtype", CompareOptions.In, 29)),
        BaserunnerMovementSafeOption.WildPitch =>
            DataFilterStringExpression.Match("allmovements", DataFilterStringExpression.Build("runtype", CompareOptions.In, 58)),
        BaserunnerMovementSafeOption.StretchSafe =>
            DataFilterStringExpression.Match("allmovements", DataFilterStringExpression.Build("runtype", CompareOptions.In, 67)),
        BaserunnerMovementSafeOption.OtherNonBipSafe =>
            DataFilterStringExpression.Match("allmovements", DataFilterStringExpression.Build("runtype", CompareOptions.In, 87)),
        _ => throw new NotSupportedException<BaserunnerMovementSafeOption>(value),
    };

    /// <summary>
    /// Converts the specified baserunner movement out filter into a data filter string expression for querying game
    /// events.
    /// </summary>
    /// <param name="filter">The baserunner movement out filter to convert. Specifies which out events to include in the expression.</param>
    /// <returns>A string representing the data filter expression that matches events corresponding to the selected baserunner
    /// movement out options.</returns>
    private static string GetExpression(BaserunnerMovementFilter.BaserunnerMovementOutFilter filter) =>
        DataFilterStringExpression.Or(
            filter.AllFacets.Cast<ISelectableModel<BaserunnerMovementOutOption>>()
                .Where(facet => facet.IsSelected)
                .Select(facet => GetExpression(facet.Model)).ToArray()
        );

    /// <summary>
    /// Converts a baserunner movement out option value to its corresponding data filter expression string.
    /// </summary>
    /// <param name="value">The baserunner movement out option to convert. Must be a defined value of the BaserunnerMovementOutOption
    /// enumeration.</param>
    /// <returns>A string containing the data filter expression that represents the specified baserunner movement out option.</returns>
    /// <exception cref="NotSupportedException">Thrown if the specified value is not a valid BaserunnerMovementOutOption.</exception>
    public static string GetExpression(BaserunnerMovementOutOption value) => value switch
    {
        BaserunnerMovementOutOption.CaughtStealing =>
            DataFilterStringExpression.Match("allmovements", DataFilterStringExpression.Build("runtype", CompareOptions.In, 8, 9, 10)),
        BaserunnerMovementOutOption.PickoffCaughtStealing =>
            DataFilterStringExpression.Match("allmovements", DataFilterStringExpression.Build("runtype", CompareOptions.In, 30, 31, 32)),
        BaserunnerMovementOutOption.StretchOut =>
            DataFilterStringExpression.Match("allmovements", DataFilterStringExpression.Build("runtype", CompareOptions.In, 84)),
        BaserunnerMovementOutOption.RunnerOut =>
            DataFilterStringExpression.Match("allmovements", DataFilterStringExpression.Build("runtype", CompareOptions.In, 44)),
        BaserunnerMovementOutOption.DoubledOff =>
            DataFilterStringExpression.Match("allmovements", DataFilterStringExpression.Build("runtype", CompareOptions.In, 80, 81, 82)),
        BaserunnerMovementOutOption.RunnerInterference =>
            DataFilterStringExpression.Match("allmovements", DataFilterStringExpression.Build("runtype", CompareOptions.In, 43)),
        BaserunnerMovementOutOption.RunnerLeftEarly =>
            DataFilterStringExpression.Match("allmovements", DataFilterStringExpression.Build("runtype", CompareOptions.In, 88)),
        BaserunnerMovementOutOption.ForceOut =>
            DataFilterStringExpression.Match("allmovements", DataFilterStringExpression.Build("runtype", CompareOptions.In, 20)),
        BaserunnerMovementOutOption.Other =>
            DataFilterStringExpression.Match("allmovements", DataFilterStringExpression.Build("runtype", CompareOptions.In, 73)),
        _ => throw new NotSupportedException<BaserunnerMovementOutOption>(value),
    };
}
