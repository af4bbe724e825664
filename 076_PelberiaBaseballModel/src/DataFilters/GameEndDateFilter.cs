/*
 * Provides the game end-date filter and the converter that turns it into a date expression. The
 * filter's only built facet is the latest game date among the loaded events. An event is excluded
 * when its game date is later than the selected date. A user-chosen date survives facet rebuilds
 * and is restored from DataFilterSelectionState.GameEndDate, and the converter emits that first
 * selected date as a less-or-equal match on date.
 */
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Resources.Model.MultiGame;
using System.Reactive.Linq;
using ModelContract = System.ModelContract;
using ReactiveUI;
using Pelberia.Baseball.Model.Games;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;
using Pelberia.Common;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.DataFilters;

internal sealed class GameEndDateExpressionConverter : IDataFilterExpressionConverter<GameEndDateFilter, DataFilterStringExpression>
{
    public DataFilterStringExpression GetExpression(GameEndDateFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        ModelContract.RequiresArgumentNotNull(filter != null);

        return (DataFilterStringExpression)(filter!.IsEmpty ? string.Empty : GetMatchExpression(filter));
    }

    private static string GetMatchExpression(GameEndDateFilter filter)
    {
        var facet = filter.AllFacets.Cast<ISelectableModel<DateTime>>()
                                    .FirstOrDefault(facet => facet.IsSelected);

        // Only the date part is written, as yyyy-MM-dd, so the expression matches games up to and
        // including that day. If no facet is selected the result is an empty string.
        return facet is not null ? DataFilterStringExpression.Build("date", facet.Model.ToString("yyyy-MM-dd"), CompareOptions.LessOrEqual) : string.Empty;
    }
}

public sealed class GameEndDateFilter : DataFilterValueFacetGroup<DateTime>
{
    internal GameEndDateFilter()
    {
        Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, DateTime>(IsFiltered));

        Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
    }

    public override string Summary => $"\n{DataFilterResources.GameEndDate}: {SelectedDateAsString}";

    public override string ShortSummary => SelectedDateAsString ?? "";

    private string SelectedDateAsString
    {
        get
        {
            if (Selected.Any() is false) return string.Empty;

            var d = Selected.First();

            // The time of day is dropped and the date is formatted with the current culture's
            // short date pattern.
            d = d.Date;

            return d.ToShortDateString();
        }
    }

    protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
    {
        ModelContract.RequiresArgumentNotNull(selectionState != null);

        selectionState!.GameEndDate = [.. Selected];
    }

    protected override void LoadSelection(IDataFilterSelectionSource source)
    {
        ModelContract.RequiresArgumentNotNull(source != null);

        if (source?.State?.GameEndDate == null) return;

        Select(source.State.GameEndDate);
    }

    private void Select(DateTime[] endDateValues)
    {
        // Only the first stored date is used. It is added as a facet and selected even when it
        // differs from the date BuildDistinctValues produced.
        var d = AddFacet(endDateValues[0]);
        d.IsSelected = true;
    }

    protected override IEnumerable<DateTime> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent>? items)
    {
        if (items is not null && items.Any())
        {
            // Games on three different dates produce a single facet holding only the latest of
            // them.
            var d = items.Select(p => p.AtBat.InningHalf.Inning.Game.Date).Distinct().Max();

            return [d];
        }

        return [];
    }

    public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false)
    {
        // Selected is captured before the base rebuild so that, when preserveSelection is set, the
        // earlier end date can be put back afterwards as a selected facet.
        var old = Selected?.ToArray() ?? [];

        base.CreateFacets(items, preserveSelection);

        if (preserveSelection && old.Any())
        {
            Select(old);
        }
    }

    private static bool IsFiltered(IMultiGameAtBatEvent atBatEvent, DateTime value)
    {
        ArgumentNullException.ThrowIfNull(atBatEvent);

        // The comparison uses the full DateTime, so if game dates carry a time of day, a game
        // later on the selected day is also excluded.
        if (atBatEvent.AtBat.InningHalf.Inning.Game.Date > value) return true;

        return false;
    }
}
