/*
 * Offers nine fixed facets, the seven days and the two groups, built from the enum whatever the
 * events hold. Locally an event is dropped for an option when its game's day is not among the
 * option's days. For the server, the converter turns the selected options into one term of
 * distinct, sorted day numbers. The selection is saved to and loaded from GameDaysOfTheWeek.
 */
using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// Keeps the games played on the chosen days: single days, midweek (Monday to Thursday) or the
/// weekend (Friday to Sunday, the days of a weekend series).
/// </summary>
public sealed class GameDayOfTheWeekFilter : DataFilterValueFacetGroup<GameDayOfTheWeekFilterOption>
{
    internal GameDayOfTheWeekFilter()
    {
        // The predicate returns true to drop an event for the given option.
        Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, GameDayOfTheWeekFilterOption>(IsFiltered));
        // The facets include Midweek and Weekend, which overlap the single days, so one game can
        // match several selected facets.
        CreateFacets(Enum.GetValues<GameDayOfTheWeekFilterOption>());
        Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
    }

    public override string Summary => $"\n{DataFilterResources.GameDayOfTheWeek}: {ShortSummary}";

    public override string ShortSummary => string.Join(", ", Selected);

    /// <summary>The days of the week an option stands for.</summary>
    internal static DayOfWeek[] GetDays(GameDayOfTheWeekFilterOption option) => option switch
    {
        GameDayOfTheWeekFilterOption.Midweek => [DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday],
        GameDayOfTheWeekFilterOption.Weekend => [DayOfWeek.Friday, DayOfWeek.Saturday, DayOfWeek.Sunday],
        _ => [(DayOfWeek)option],
    };

    /// <summary>
    /// The values do not depend on the events, so rebuilding the facets from new data keeps the
    /// same nine.
    /// </summary>
    protected override IEnumerable<GameDayOfTheWeekFilterOption> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items)
        => Enum.GetValues<GameDayOfTheWeekFilterOption>();

    /// <summary>
    /// SelectFrom skips a null list and any saved value that has no facet.
    /// </summary>
    protected override void LoadSelection(IDataFilterSelectionSource source) => SelectFrom(source.State.GameDaysOfTheWeek);

    protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
        => selectionState.GameDaysOfTheWeek = [.. Selected];

    /// <summary>
    /// Uses the date of the game, not the event. A Saturday game with the Midweek option gives
    /// Monday to Thursday, which lack Saturday, so it returns true and the event is dropped.
    /// </summary>
    private static bool IsFiltered(IMultiGameAtBatEvent atBatEvent, GameDayOfTheWeekFilterOption option)
        => !GetDays(option).Contains(atBatEvent.AtBat.InningHalf.Inning.Game.Date.DayOfWeek);
}

/// <summary>The days of the selected options as one "gamedayofweek" term, numbered as <see cref="DayOfWeek"/>.</summary>
internal sealed class GameDayOfTheWeekExpressionConverter : IDataFilterExpressionConverter<GameDayOfTheWeekFilter, DataFilterStringExpression>
{
    public DataFilterStringExpression GetExpression(GameDayOfTheWeekFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        ArgumentNullException.ThrowIfNull(filter);
        if (filter.IsEmpty)
            return DataFilterStringExpression.Empty;
        // Overlapping options collapse to distinct days. Weekend and Saturday give Friday,
        // Saturday, Sunday, Saturday, then 5, 6, 0 after Distinct, then 0, 5, 6 after sorting.
        var days = filter.Selected.SelectMany(GameDayOfTheWeekFilter.GetDays).Distinct().Select(d => (int)d).OrderBy(d => d).ToArray();
        return DataFilterStringExpression.Build(ExpressionKeywords.GameDayOfWeek, days);
    }
}
