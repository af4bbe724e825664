using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// Narrows the events to the chosen kinds (pitches, pickoffs, ...). The kinds are asked of the
/// server, so a change loads new data.
/// </summary>
public sealed class EventTypesFilter : DataFilterValueFacetGroup<AtBatEventType>
{
    /// <summary>The kinds selected when a screen starts: the pitches.</summary>
    private static readonly AtBatEventType[] DefaultSelection = [AtBatEventType.Pitch];

    private static bool _isBaseball = true;

    /// <summary>
    /// Sets the sport once at start: softball has no balk (an illegal pitch is a pitch modifier
    /// there), so it is not offered.
    /// </summary>
    public static void InitEventTypesFilter(bool isBaseball) => _isBaseball = isBaseball;

    internal EventTypesFilter()
    {
        Init(atBatEvent => atBatEvent.AtBatEventType);
        CreateFacets(GetAllValues());
        Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
    }

    public override bool IsServerFilter => true;

    public override string Summary => $"\n{DataFilterResources.EventTypes}: {ShortSummary}";

    public override string ShortSummary => string.Join(", ", Selected);

    /// <summary>Every kind of event but None (and Balk in softball).</summary>
    public IEnumerable<AtBatEventType> GetAllValues() => Enum.GetValues<AtBatEventType>().Where(t => t != AtBatEventType.None && (_isBaseball || t != AtBatEventType.Balk));

    /// <summary>True when events of the kind pass: it is selected, or nothing is selected.</summary>
    public bool IsEventTypeSelected(AtBatEventType eventType) => IsEmpty || Selected.Contains(eventType);

    /// <summary>Selects the kinds given; with <paramref name="clearOthers"/> the others are unselected.</summary>
    public void SetSelected(IEnumerable<AtBatEventType> eventTypes, bool clearOthers)
    {
        var types = eventTypes.ToArray();
        foreach (var facet in AllFacets.Cast<IValueFilterFacet<IMultiGameAtBatEvent, AtBatEventType>>())
        {
            if (types.Contains(facet.Model))
                facet.IsSelected = true;
            else if (clearOthers)
                facet.IsSelected = false;
        }
    }

    public void SetDefaultSelection(bool clearOthers) => SetSelected(DefaultSelection, clearOthers);

    protected override IEnumerable<AtBatEventType> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items) => GetAllValues();

    protected override void LoadSelection(IDataFilterSelectionSource source)
    {
        if (source.State.EventTypes is { Length: > 0 } eventTypes)
            SetSelected(eventTypes, true);
    }

    protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
        => selectionState.EventTypes = [.. Selected];
}

/// <summary>The selected kinds as one "eventtype" term.</summary>
internal sealed class EventTypesFilterExpressionConverter : IDataFilterExpressionConverter<EventTypesFilter, DataFilterStringExpression>
{
    public DataFilterStringExpression GetExpression(EventTypesFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        ArgumentNullException.ThrowIfNull(filter);
        return filter.IsEmpty
            ? DataFilterStringExpression.Empty
            : DataFilterStringExpression.Build(ExpressionKeywords.EventType, filter.Selected.Select(t => (int)t).ToArray());
    }
}
