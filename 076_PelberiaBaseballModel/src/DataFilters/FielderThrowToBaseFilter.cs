/*
 * Lets users filter at-bat events by the base a fielder threw to. There is one facet for each
 * RunnerLocation except Batting and Off. This class does not override CreateFacets, so the
 * constructor's call goes to the base method. BuildDistinctValues ignores the events it is given,
 * so the facet values come only from the enum. Summaries join localized labels of the selected
 * bases. The selection is persisted under FielderThrowsToBase. The predicate compares each
 * fielder's single throw target with the facet value, narrowed to the shared filter's selected
 * fielders when there are any.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class FielderThrowToBaseFilter : DataFilterValueFacetGroup<RunnerLocation>
{
    private readonly DataFilter _dataFilter;

    internal FielderThrowToBaseFilter(DataFilter dataFilter)
    {
        ArgumentNullException.ThrowIfNull(dataFilter, nameof(dataFilter));
        _dataFilter = dataFilter;
        Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, RunnerLocation>(IsFiltered));
        CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>(), false);
        Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
    }

    public override string Summary
        => "\n" + Resources.Model.MultiGame.DataFilter.FieldersThrowToBase + ": " +
           string.Join(", ", Selected.Select(s => EnumToString(s, false)));

    public override string ShortSummary
        => string.Join(", ", Selected.Select(s => EnumToString(s)));

    public IEnumerable<EntityId> SelectedFielderIds => _dataFilter.SelectedFielderIds;

    /// <summary>
    /// isShort has no effect here: bases use their abbreviated labels and Home uses ToHome in both
    /// forms. Any other location throws.
    /// </summary>
    private string EnumToString(RunnerLocation value, bool isShort = true)
        => value switch
        {
            RunnerLocation.FirstBase => Resources.Model.MultiGame.DataFilter.To1stBaseAbbr,
            RunnerLocation.SecondBase => Resources.Model.MultiGame.DataFilter.To2ndBaseAbbr,
            RunnerLocation.ThirdBase => Resources.Model.MultiGame.DataFilter.To3rdBaseAbbr,
            RunnerLocation.Home => Resources.Model.MultiGame.DataFilter.ToHome,
            _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
        };

    protected override IEnumerable<RunnerLocation> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items)
        => EnumHelper.GetValues<RunnerLocation>()
            .Except([
                RunnerLocation.Batting,
                RunnerLocation.Off
            ]);

    protected override void LoadSelection(Persistance.IDataFilterSelectionSource source)
    {
        ModelContract.RequiresArgumentNotNull(source is not null, nameof(source));
        // Replaces the current selection with the stored throw targets.
        SelectFrom(source.State.FielderThrowsToBase);
    }

    protected override void TrueSaveSelectionState(Persistance.DataFilterSelectionState selectionState)
    {
        ModelContract.RequiresArgumentNotNull(selectionState is not null, nameof(selectionState));
        selectionState.FielderThrowsToBase = Selected.ToArray();
    }

    /// <summary>
    /// Unlike the accuracy filter, this uses exact equality, since each fielder has one ThrowToBase
    /// value. In All mode every event yields true. With value SecondBase and a matching fielder
    /// present, Any is true and the method returns false. It returns true when no relevant fielder
    /// threw there.
    /// </summary>
    private bool IsFiltered(IMultiGameAtBatEvent atBatEvent, RunnerLocation value)
    {
        ArgumentNullException.ThrowIfNull(atBatEvent, nameof(atBatEvent));

        if (_dataFilter.Mode == DataFilterMode.All)
            return true;

        return SelectedFielderIds.IsEmpty()
            ? !atBatEvent.Fielders.Any(f => f.ThrowToBase == value)
            : !atBatEvent.Fielders.Any(f => SelectedFielderIds.Any(sf => sf.Id == f.Fielder.Player.Id.Id) &&
                                            f.ThrowToBase == value);
    }
}
