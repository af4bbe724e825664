/*
 * Filters multi-game at-bat events by whether the catcher recorded a block, optionally narrowed to
 * catchers selected on the owning DataFilter. The constructor registers IsFiltered as the
 * per-option predicate, builds the fixed facets once, and raises ShortSummary whenever the
 * selection changes. The public CreateFacets override does nothing, so data refreshes leave the
 * facets as they are. Selections are saved to and restored from
 * DataFilterSelectionState.CatcherBlocks.
 */
using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Common;
using Pelberia.Filtering;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class CatcherBlocksFilter : DataFilterValueFacetGroup<CatcherBlocksFilterOption>
{
    private readonly DataFilter _dataFilter;

    internal CatcherBlocksFilter(DataFilter dataFilter)
    {
        ArgumentNullException.ThrowIfNull(dataFilter);

        _dataFilter = dataFilter;

        Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, CatcherBlocksFilterOption>(IsFiltered));

        // Calls the base version directly because this class's override is empty. The facets come
        // from BuildDistinctValues rather than from events, so an empty sequence is enough.
        base.CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>(), false);

        // Only ShortSummary is announced; Summary is rebuilt from Selected each time it is read.
        Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
    }

    public override string Summary => $"\n{Resources.Model.MultiGame.DataFilter.CatcherBlocks}: {string.Join(", ", Selected.Select(s => EnumToString(s)))}";

    public override string ShortSummary => string.Join(", ", Selected.Select(s => EnumToString(s)));

    public IEnumerable<EntityId> SelectedCatcherIds => _dataFilter.SelectedCatcherIds;

    private static string EnumToString(CatcherBlocksFilterOption value)
    {
        if (value == CatcherBlocksFilterOption.AllBlocks)
        {
            return Resources.Model.MultiGame.DataFilter.AllBlocks;
        }

        // Any option except AllBlocks throws here. BuildDistinctValues already leaves None out of
        // the facets.
        throw new ArgumentOutOfRangeException(nameof(value), value, null);
    }

    public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false)
    {
    }

    /// <summary>
    /// The facets are every enum value except None, whatever the items are.
    /// </summary>
    protected override IEnumerable<CatcherBlocksFilterOption> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items) => EnumHelper.GetValues<CatcherBlocksFilterOption>().Except([CatcherBlocksFilterOption.None]);

    protected override void LoadSelection(IDataFilterSelectionSource source)
    {
        ModelContract.RequiresArgumentNotNull(source != null, nameof(source));

        SelectFrom(source.State.CatcherBlocks);
    }

    protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
    {
        ModelContract.RequiresArgumentNotNull(selectionState != null, nameof(selectionState));

        selectionState.CatcherBlocks = [.. Selected];
    }

    private bool IsFiltered(IMultiGameAtBatEvent atBatEvent, CatcherBlocksFilterOption value)
    {
        ArgumentNullException.ThrowIfNull(atBatEvent);

        // Bullpen and batting-practice events are removed before any block check whenever the mode
        // filters those session types.
        if(_dataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType, PracticeSessionType.Bullpen, PracticeSessionType.BattingPractice))
        {
            return true;
        }

        // Blocks counts as a block only when it is exactly true; null or false maps to None.
        var catchBlocks = atBatEvent.CatcherInfo.Blocks == true ? CatcherBlocksFilterOption.AllBlocks : CatcherBlocksFilterOption.None;

        // A None value never filters an event out.
        if (value == CatcherBlocksFilterOption.None) return false;

        if (SelectedCatcherIds.IsEmpty())
        {
            return catchBlocks != value;
        }

        // With catchers selected, an event is removed if its catcher-shift player is not among
        // them, or if it has no block. Example: with catcher 7 selected, a block by catcher 7 is
        // kept, while a block by catcher 9 is removed.
        return !SelectedCatcherIds.Any(sp => sp.Id == atBatEvent.CatcherShift?.Player.Id.Id) || catchBlocks != value;
    }
}
